using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Others;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels;

/// <summary>
/// Панель, которая открывается при потере фокуса окном "Метод наклона к заданной поверхности".
/// </summary>
public partial class DrapeModePanel : UserControl
{
    public DrapeModePanel()
    {
        InitializeComponent();
    }
}

/// <summary>
/// Панель для управления методом наклона к заданной поверхности в случае выделения алгоритму поверхности.
/// </summary>
public partial class DrapeModeSelectedPanel : UserControl
{
    Autodesk.Revit.DB.Document _doc;
    Common.Modes.DrapeMode.Management.DrapeMode _drapeMode;

    public DrapeModeSelectedPanel(Autodesk.Revit.DB.Document doc, Common.Modes.DrapeMode.Management.DrapeMode drapeMode)
    {
        _doc = doc;
        _drapeMode = drapeMode;
        InitializeComponent();
        SetDefaultData();
    }

    /// <summary>
    /// Задаем начальные значения.
    /// </summary>
    public void SetDefaultData()
    {
        double height = AlignmentSetup.Connector.ConvertFromInternalUnits(_doc, 0d, InternalUnitType.Length);
        heightOffsetTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(height.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);
        // The angle slider spans from its minimum up to 20 degrees and starts at the minimum.
        SimplifyAngleSlider.Maximum = 20;
        SimplifyAngleSlider.Value = SimplifyAngleSlider.Minimum;
    }

    #region Event handlers

    /// <summary>
    /// Смещение в высоту TextBox. Потеря фокуса.
    /// </summary>
    private void HeightOffsetTextBoxLostFocus(object a, RoutedEventArgs b)
    {
        double height = 0;
        var isNumber = AlignmentSetup.Connector.TryParse(heightOffsetTextBox.Text.Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length, ref height);
        // Unparsable input resets the offset to 0 instead of blinking, and the box is rewritten to
        // show that.
        if (!isNumber) height = 0;

        double displayHeight = AlignmentSetup.Connector.ConvertFromInternalUnits(_doc, height, InternalUnitType.Length);
        heightOffsetTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(displayHeight.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);
        heightOffsetTextBox.SelectionStart = heightOffsetTextBox.Text.Length;
        heightOffsetTextBox.SelectionLength = 0;

        _drapeMode.HeightOffset = height;
        // Any edit marks pending changes and re-enables preview; the preview click clears both.
        _drapeMode.ThereAreChanges = true;

        // The null check covers ValueChanged events raised while InitializeComponent runs, before
        // PreviewButton is created.
        if (PreviewButton is not null) PreviewButton.IsEnabled = true;
    }

    private void HeightOffsetTextBoxMouseDoubleClick(object a, System.Windows.Input.MouseButtonEventArgs b)
    {
        (a as TextBox).SelectAll();
    }

    /// <summary>
    /// Ползунок упрощения.
    /// </summary>
    private void SimplifyByAngleSliderValueChanged(object a, System.Windows.RoutedPropertyChangedEventArgs<double> b)
    {
        UpdateSimplifyValue(b.NewValue);
        if (PreviewButton is not null) PreviewButton.IsEnabled = true;

        _drapeMode.ThereAreChanges = true;
    }

    public void UpdateSimplifyValue(double value)
    {
        // The slider is inverted so that moving right gives a smaller angle. With max 20, a slider
        // at 5 gives 15 degrees, about 0.2618 rad.
        value = SimplifyAngleSlider.Maximum - value;  //Инвертируем полученное значение ползунка.
        value = value * Math.PI / 180;                  //Перевод из градусов в радианы.
        _drapeMode.SimplifyValue = value;
    }

    /// <summary>
    /// Очищаем фокус ввода при уходе курсора с панели, чтобы значения в UITextBox обновились.
    /// </summary>
    private void OnMouseLeave(object a, System.Windows.Input.MouseEventArgs b)
    {
        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(heightOffsetTextBox), null);
        Keyboard.ClearFocus();
    }

    /// <summary>
    /// Кнопка предпросмотра.
    /// </summary>
    private void PreviewButtonClick(object a, RoutedEventArgs b)
    {
        _drapeMode.ThereAreChanges = false;

        PreviewButton.IsEnabled = false;
        _drapeMode.Operation = DrapeModeOperation.ShowPreview;
        // Operation is only recorded here; cancelling the selection hands control back to the mode
        // so it can carry the operation out.
        WindowTools.CancelSelection(true);
    }

    /// <summary>
    /// Кнопка применения.
    /// </summary>
    private void ApplyButtonClick(object a, RoutedEventArgs b)
    {
        _drapeMode.Operation = DrapeModeOperation.ApplyDrape;
        WindowTools.CancelSelection(true);
    }

    #endregion
}
