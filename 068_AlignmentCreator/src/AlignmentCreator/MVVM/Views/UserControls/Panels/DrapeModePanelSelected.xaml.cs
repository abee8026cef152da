/*
 * Sets the height offset and simplify value of a DrapeMode and triggers its preview or apply
 * operations. Each edit of the offset box or the slider marks the mode as changed and enables the
 * preview button. Previewing clears that flag and disables the button until the next edit.
 */
using System;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.DrapeMode.Management;
using AlignmentCreator.Others;
using Autodesk.Revit.DB;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels;
/// <summary>
/// Interaction logic for DrapeModeSelectedPanel.xaml
/// </summary>
public partial class DrapeModeSelectedPanel : UserControl
{
    private Document _document;
    private DrapeMode _drapeMode;

    public DrapeModeSelectedPanel(Document doc, DrapeMode drapeMode)
    {
        _document = doc;
        _drapeMode = drapeMode;
        InitializeComponent();
        SetDefaultData();
    }

    public void SetDefaultData()
    {
        var tolerance = AlignmentSetup.Connector.ConvertFromInternalUnits(_document, 0, InternalUnitType.UT_Length);
        heightOffsetTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(tolerance.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.UT_Length);

        // The slider runs from its XAML minimum to 20, and starting at the minimum gives the
        // largest simplify value.
        heightSlider.Maximum = 20;
        heightSlider.Value = heightSlider.Minimum;
    }

    private void TextBox_LostFocus(object sender, RoutedEventArgs? e)
    {
        double value = 0d;
        var _ = AlignmentSetup.Connector?.TryParse(heightOffsetTextBox.Text.Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.UT_Length, ref value) ?? false;
        // Unparsable text or a missing Connector resets the offset to 0 instead of blinking an
        // error.
        if (!_)
        {
            value = 0d;
        }

        // value is treated as an internal length and converted back to rewrite the box in project
        // format, so the shown and stored offsets agree.
        var resultInCurrentUnitsFormat = AlignmentSetup.Connector.ConvertFromInternalUnits(_document, value, InternalUnitType.UT_Length);
        heightOffsetTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(resultInCurrentUnitsFormat.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.UT_Length);

        heightOffsetTextBox.SelectionStart = heightOffsetTextBox.Text.Length;
        heightOffsetTextBox.SelectionLength = 0;

        _drapeMode.HeightOffset = value;

        _drapeMode.ThereAreChanges = true;
        // Guards against the button field not yet being assigned when this runs.
        if (previewButton is not null)
        {
            previewButton.IsEnabled = true;
        }
    }

    private void TextBox_Mouse_Double_Click(object sender, MouseButtonEventArgs e)
        => (sender as TextBox)?.SelectAll();

    private void TrendSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> args)
    {
        UpdateSimplifyValue(args.NewValue);

        if (previewButton is not null)
        {
            previewButton.IsEnabled = true;
        }
        _drapeMode.ThereAreChanges = true;
    }

    public void UpdateSimplifyValue(double value)
    {
        // Inverts the slider and converts degrees to radians: with Maximum 20, slider 0 gives 20°,
        // about 0.349, and slider 20 gives 0.
        value = heightSlider.Maximum - value;
        value = value * Math.PI / 180;

        _drapeMode.SimplifyValue = value;
    }

    private void Grid_Loaded(object sender, MouseEventArgs e)
    {
        // Leaves no element focused when the grid loads.
        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(heightOffsetTextBox), null);
        Keyboard.ClearFocus();
    }

    private void ShowPreviewButton_Click(object sender, RoutedEventArgs e)
    {
        _drapeMode.ThereAreChanges = false;
        previewButton.IsEnabled = false;

        _drapeMode.Operation = DrapeModeOperation.ShowPreview;
        WindowTools.CancelSelection(notifyUIManager: true);
    }

    private void ApplyButton_Click(object sender, RoutedEventArgs e)
    {
        // Apply leaves ThereAreChanges and the preview button as they are.
        _drapeMode.Operation = DrapeModeOperation.ApplyDrape;
        WindowTools.CancelSelection(notifyUIManager: true);
    }
}
