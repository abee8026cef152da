/*
 * Three WPF panels for cross-section mode. Each holds the CrossSectionsMode it was built with and
 * writes the user's edits back into it. The default panel only switches the mode's Operation to
 * adding a section. The add panel edits the width and slope of the profile of the mode's current
 * cross-section. The selected-section panel turns a typed station into a normalized parameter
 * along the trajectory and applies it to a cloned alignment. It records an undo state and then
 * replaces NewAlignment. The panels move between each other through SetUIPanel.
 */
using AlignmentCreator.Common.Data;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Management;
using AlignmentCreator.Common.States.AlignmentStates;
using Autodesk.Revit.DB;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Geometry;
using AlignmentCreator.Others;
using Application = System.Windows.Application;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels.CrossSectionsModeNS;

/// <summary>
/// Панель для управления поперечными сечениями в режиме редактирования поперечных сечений, когда ни одно из них не выбрано для редактирования свойств.
/// </summary>
public partial class CrossSectionsDefaultPanel : UserControl
{
    CrossSectionsMode _crossSectionsMode;
    public CrossSectionsDefaultPanel(CrossSectionsMode crossSectionsMode)
    {
        _crossSectionsMode = crossSectionsMode;
        InitializeComponent();
        // The panel starts with the default localized text; SetMainText(false) switches it to the
        // other localized string.
        SetMainText(true);
    }

    /// <summary>
    /// Кнопка добавления нового поперечного сечения. Переводит режим в операцию добавления поперечного сечения.
    /// </summary>
    private void OnAddCrossSectionClick(object a, RoutedEventArgs b)
    {
        // The panel only changes the mode's Operation and does not create the cross-section
        // itself.
        _crossSectionsMode.Operation = CrossSectionModeOperation.AddNewCrossSection;
        WindowTools.CancelSelection(true);
    }

    /// <summary>
    /// Установить основной текст на панели.
    /// </summary>
    public void SetMainText(bool isDefaultMainText)
    {
        MainText.Text = isDefaultMainText ? Localizer.GetLocalizedText("lab457") : Localizer.GetLocalizedText("lab458") ;
    }
}

/// <summary>
/// Панель для добавления нового поперечного сечения к трассе.
/// </summary>
public partial class CrossSectionsPanel : UserControl
{
    /// <summary>
    /// This stays false while InitializeComponent loads the XAML, so any handler fired during
    /// loading returns early.
    /// </summary>
    bool _isInit = false;
    Document _doc;
    CrossSectionsMode _crossSectionsMode;

    public CrossSectionsPanel(Document doc, CrossSectionsMode crossSectionsMode)
    {
        _doc = doc;
        _crossSectionsMode = crossSectionsMode;
        InitializeComponent();
        _isInit = true;
        SetDefaultData();
    }

    public void SetDefaultData()
    {
        //Ширина
        double width = AlignmentSetup.Connector?.ConvertFromInternalUnits(_doc, 0d, InternalUnitType.Length) ?? 0;
        WidthTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(width.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);
        //Уклон
        SlopeTextBox.Text = UnitFormatUtils.Format(AlignmentSetup.Units, SpecTypeId.Slope, 0.0, true);
    }

    #region Event handlers

    /// <summary>
    /// Очищаем фокус ввода при уходе курсора с панели, чтобы значения в UITextBox обновились.
    /// </summary>
    private void OnMouseLeave(object a, MouseEventArgs b)
    {
        if (!_isInit) return;
        
        // Clearing the scope's focused element and the keyboard focus raises LostFocus on a text
        // box being edited, so its handler commits the typed value.
        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(ProfileComboBox), null);
        Keyboard.ClearFocus();
    }

    /// <summary>
    /// Обработка события потери фокуса при изменении ширины профиля. Изменяем значение у профиля.
    /// </summary>
    private void OnWidthTextBoxLostFocus(object a, RoutedEventArgs b)
    {
        // Edits apply only after initialization and only while the mode's current cross-section
        // element is still a valid Revit object.
        if (!_isInit || _crossSectionsMode?.GetCrossSection()?.Element?.IsValidObject != true) return;

        var textBox = a as TextBox;
        double newWidth = 0;
        // Because the comma is replaced, "1,5" and "1.5" parse the same way; a null Connector
        // counts as "not a number".
        var isNumber = AlignmentSetup.Connector?.TryParse(textBox.Text.Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length, ref newWidth) ?? false;
        
        // Only the WidthTextBox branch validates and applies the value, but the caret is moved to
        // the end in every case.
        if (textBox.Name.Equals(WidthTextBox.Name))
        {
            // Unparsable or negative input blinks the box and leaves the profile unchanged.
            if (!isNumber || newWidth < 0)
            {
                WindowTools.BlinkError(textBox);
                return;
            }

            // The width is clamped to the range from defaultTolerance to MaxProfileWidth, so an
            // entered 0 is stored as defaultTolerance. This happens only when DataContext is a
            // CrossSectionSettingsViewModel.
            if (DataContext is CrossSectionSettingsViewModel parameters)
            {
                if (newWidth < parameters.defaultTolerance)
                {
                    newWidth = parameters.defaultTolerance;
                }
                if (newWidth > GeometrySettings.MaxProfileWidth)
                {
                    newWidth = GeometrySettings.MaxProfileWidth;
                }
                _crossSectionsMode.GetCrossSection().Profile.Width = newWidth;
                // After the width is written, the tool properties are passed to GetCrossSection;
                // its return value is discarded.
                _crossSectionsMode.GetCrossSection(_crossSectionsMode.CrossSectionModeToolProperties);
            }
        }

        textBox.SelectionStart = textBox.Text.Length;
        textBox.SelectionLength = 0;
    }

    private void OnSizeTextBoxMouseDoubleClick(object a, MouseButtonEventArgs b)
    {
        (a as TextBox).SelectAll();
    }

    private void OnSlopeLostFocus(object a, RoutedEventArgs b)
    {
        if (!_isInit || _crossSectionsMode?.GetCrossSection()?.Element?.IsValidObject != true) return;

        // Revit's unit formatting parses the slope into internal units, using the same
        // comma-to-dot normalization.
        var isNumber = UnitFormatUtils.TryParse(AlignmentSetup.Units, SpecTypeId.Slope, SlopeTextBox.Text.Replace(',', '.'), out var slopeInInternalUnits);
        if (!isNumber)
        {
            WindowTools.BlinkError(SlopeTextBox);
            return;
        }

        // Degrees are used only for the range check; the value stored on the profile stays in
        // internal units.
        var slopeInDegrees = UnitUtils.ConvertFromInternalUnits(slopeInInternalUnits, UnitTypeId.SlopeDegrees);

        // The bound is inclusive: a slope whose absolute value in degrees equals
        // MaximumSlopeInDegrees is accepted, and anything larger blinks with no change.
        if (Math.Abs(slopeInDegrees) <= GeometrySettings.MaximumSlopeInDegrees)
        {
            if (DataContext is CrossSectionSettingsViewModel parameters)
            {
                // The accepted value is written back to the box in the standard format, so the
                // text matches what is stored.
                SlopeTextBox.Text = UnitFormatUtils.Format(AlignmentSetup.Units, SpecTypeId.Slope, slopeInInternalUnits, true);
                _crossSectionsMode.GetCrossSection().Profile.Slope = slopeInInternalUnits;
                _crossSectionsMode.GetCrossSection(_crossSectionsMode.CrossSectionModeToolProperties);
            }
        }
        else
        {
            WindowTools.BlinkError(SlopeTextBox);
        }
    }


    /// <summary>
    /// Кнопка отмены. Выходим с этой панели с возвращением на панель поперечных сечений.
    /// </summary>
    private void OnCancelButtonClick(object a, RoutedEventArgs b)
    {
        // Cancel returns to the default panel without setting SaveMethodRaised.
        _crossSectionsMode?.SetUIPanel(_crossSectionsMode.DefaultCrossSectionPanel);
        WindowTools.CancelSelection(false);
    }

    /// <summary>
    /// Кнопка сохранения. Выходим с этой панели с возвращением на панель поперечных сечений и установкой флага сохранения в мод, чтобы это сечение сохранилось.
    /// </summary>
    private void OnSaveButtonClick(object a, RoutedEventArgs b)
    {
        _crossSectionsMode?.SetUIPanel(_crossSectionsMode.DefaultCrossSectionPanel);
        // Save differs from Cancel only in this flag, which is set after the panel switch.
        _crossSectionsMode.SaveMethodRaised = true;
        WindowTools.CancelSelection(false);
    }

    #endregion
}

/// <summary>
/// Панель для управления выбранным в данный момент поперечным сечением, отображаемым в списке сечений.
/// </summary>
public partial class SelectedCrossSectionPanel : UserControl
{
    /// <summary>
    /// Stays false during InitializeComponent so the focus handlers ignore events raised while
    /// loading.
    /// </summary>
    bool _isInit = false;
    Document _doc;
    CrossSectionsMode _crossSectionsMode;

    public SelectedCrossSectionPanel(Document doc, CrossSectionsMode crossSectionsMode)
    {
        _doc = doc;
        _crossSectionsMode = crossSectionsMode;
        InitializeComponent();
        _isInit = true;
        SetDefaultData();
    }

    public void UpdateTrajectoryLength()
    {
        // With no alignment or structure, the length shown is 0.
        var value = _crossSectionsMode?.NewAlignment?.Structure?.TrajectoryLength ?? 0;
        var trajectoryLengthInMM = AlignmentSetup.Connector.ConvertFromInternalUnits(_doc, value, InternalUnitType.Length);
        TrajectoryLengthTextBlock.Text = $"{Localizer.GetLocalizedText("lab459")}: " + AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(trajectoryLengthInMM.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);
    }

    public void SetDefaultData()
    {
        double value = AlignmentSetup.Connector.ConvertFromInternalUnits(_doc, 0d, InternalUnitType.Length);
        StationTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(value.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);
    }

    #region Event handlers

    /// <summary>
    /// Обработка события потери фокуса. Меняем значение станции у выбранного сечения.
    /// </summary>
    private void OnStationLostFocus(object a, RoutedEventArgs b)
    {
       // The station is edited only after initialization and while the current cross-section
       // element is valid.
       if (!_isInit || _crossSectionsMode?.GetCrossSection()?.Element?.IsValidObject != true) return;

        var textBox = a as TextBox;
        if (DataContext is not CrossSectionSettingsViewModel parameters) return;

        double newStation = 0;
        var isNumber = AlignmentSetup.Connector?.TryParse(textBox.Text.Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length, ref newStation) ?? false;

        if (textBox.Name.Equals(StationTextBox.Name))
        {
            if (!isNumber || newStation < 0)
            {
                WindowTools.BlinkError(textBox);
                return;
            }

            // The validated station, not the typed one, is shown and used for every later step.
            newStation = parameters.ValidateStation(newStation);
            parameters.UpdateStationText(newStation);

            // The change is made on the result of Clone() and is assigned to NewAlignment only
            // after it has been recorded.
            var alignment = _crossSectionsMode?.NewAlignment?.Clone();
            if (alignment is null) return;
            // The section in the clone is found by exact equality of NormalizedParameter with the
            // mode's current section.
            var crossSection = alignment?.CrossSections?.FirstOrDefault(a => a.NormalizedParameter.Equals(_crossSectionsMode.GetCrossSection().NormalizedParameter));
            if (crossSection is null) return;
            // Sections whose profile type is AlignToEdge are not moved by station.
            if (crossSection.Profile?.ProfileType.Equals(ProfileType.AlignToEdge) == true) return;

            // The station is converted through the original NewAlignment's structure; a null
            // result maps to parameter 0.
            var normalizedParameterByTrajectory = _crossSectionsMode?.NewAlignment?.Structure?.GetNormalizedParameterByTrajectory(newStation);
            var normalizedParameter = normalizedParameterByTrajectory ?? 0;

            // Values are compared after rounding to 9 decimals, so 0.1234567891 and 0.1234567894
            // count as equal and no state is recorded.
            if (Math.Round(crossSection.NormalizedParameter, 9).Equals(Math.Round(normalizedParameter, 9))) return;
            crossSection.NormalizedParameter = normalizedParameter;
            // The state is added before NewAlignment is replaced, so the stored state holds the
            // moved section.
            AlignmentStatesManager.Add(_doc, new AlignmentState(alignment, AlignmentGeometryOperations.SetCrossSectionStation));
            _crossSectionsMode.NewAlignment = alignment;
            _crossSectionsMode.GetCrossSection(crossSection);
        }

        textBox.SelectionStart = textBox.Text.Length;
        textBox.SelectionLength = 0;
    }

    private void OnSizeTextBoxMouseDoubleClick(object a, MouseButtonEventArgs b)
    {
        (a as TextBox).SelectAll();
    }

    private void OnStationKeyDown(object a, KeyEventArgs b)
    {
        // Enter runs the lost-focus logic with null arguments, which it does not read. If the box
        // later loses focus, the rounded comparison stops a second identical state.
        if (b.Key.Equals(Key.Return))
        {
            OnStationLostFocus(a, null);
        }
    }

    /// <summary>
    /// Очищаем фокус ввода при уходе курсора с панели, чтобы значения в UITextBox обновились.
    /// </summary>
    private void OnMouseLeave(object a, MouseEventArgs b)
    {
        if (!_isInit) return;
        
        // Clearing focus commits a pending station edit through OnStationLostFocus.
        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(StationTextBox), null);
        Keyboard.ClearFocus();
    }

    /// <summary>
    /// Кнопка выхода с панели изменения положения сечения на панель списка всех сечений.
    /// </summary>
    private void OnCloseButtonClick(object a, RoutedEventArgs b)
    {
        // Close returns to the mode's CrossSectionsPanel, not to DefaultCrossSectionPanel.
        _crossSectionsMode?.SetUIPanel(_crossSectionsMode.CrossSectionsPanel);
        WindowTools.CancelSelection(false);
    }

    #endregion
}
