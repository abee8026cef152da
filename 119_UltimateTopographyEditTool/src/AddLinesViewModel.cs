/*
 * Backs the add-lines dialog. It keeps two raw text values, a segment count and a formatted
 * length, and exposes whichever one the selected combo option points to. That value is validated
 * on every edit to color the text box and to enable insertion. Setting the option, the main mode
 * or the split-lines flag posts a preview-update command and raises the external event, and each
 * button posts its own command id the same way. BuildAddLinesSettings and GetSettings turn the
 * current state back into option objects, falling back to defaults when the text does not parse.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.Properties;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class AddLinesViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Options offered in the combo box; GetComboBoxItems fills it with the applicable enum values
    /// only.
    /// </summary>
    private IList<OptionLabel> _comboBoxItems;
    private OptionLabel _selectedComboBoxItem;
    /// <summary>
    /// Raw text of the segment count. It is kept while the distance option is selected, so
    /// switching back restores what the user typed.
    /// </summary>
    private string _unitsStringValue;
    /// <summary>
    /// Raw text of the distance, formatted and parsed by the unit converter and stored apart from
    /// the count text.
    /// </summary>
    private string _feetStringValue;
    private SolidColorBrush _textBoxBrush;
    private int _numberOfLines;
    private int _numberOfPoints;
    private UltimateTopographyEditTool.Common.EnumsNS.AddLinesMainMode _mainMode;
    private bool _isCustomSettingsActive;
    private bool _isAddLinesActive;
    private UltimateTopographyEditTool.Common.EnumsNS.AddLineSelectionCadMode _cadSelectionMode;
    private string _cadFileName;
    private bool _insertAsSplitLines;

    public AddLinesViewModel()
    {
    }

    /// <summary>
    /// CopyProperties must run first, because setting SelectedComboBoxItem reads the text field of
    /// the chosen option through its setter. That setter also posts a preview update during
    /// construction.
    /// </summary>
    public AddLinesViewModel(AddLinesOptions dialogProperties)
    {
        // Writes the fields directly instead of going through CountDistStringValue, whose setter
        // needs SelectedComboBoxItem, which is still null here.
        CopyProperties(dialogProperties);

        ComboBoxItems = GetComboBoxItems();
        SelectedComboBoxItem = GetSelectedItem(dialogProperties);
        // Both counts start at zero, so IsAddLinesActive stays false until each is set above zero.
        NumberOfLines = 0;
        NumberOfPoints = 0;
        MainMode = dialogProperties.Mode;
        CadSelectionMode = UltimateTopographyEditTool.Common.EnumsNS.AddLineSelectionCadMode.Ini;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void CopyProperties(AddLinesOptions dialogProperties)
    {
        _unitsStringValue = dialogProperties.GetSampleCount().ToString();
        // The tolerance is turned into length text by the same converter that parses it back in
        // IsFeetValid and GetFeetValue.
        _feetStringValue = ServiceContainer.GetUnitConverter().FormatValue(dialogProperties.GetTolerance(), InternalUnitType.Length);
    }

    /// <summary>
    /// Returns the text field that belongs to the selected option. Any other option throws, so
    /// SelectedComboBoxItem must be set to one of the two before this is read.
    /// </summary>
    private string GetCurrentStringValue()
    {
        switch (SelectedComboBoxItem.Option)
        {
            case AddLinesTesCurveOption.DistanceBetweenPoints:
                return _feetStringValue;
            case AddLinesTesCurveOption.DivideIntoSegments:
                return _unitsStringValue;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Writes only the field of the selected option and leaves the other option's text untouched.
    /// </summary>
    private void SetCurrentStringValue(string currentStringValue)
    {
        switch (SelectedComboBoxItem.Option)
        {
            case AddLinesTesCurveOption.DistanceBetweenPoints:
                _feetStringValue = currentStringValue;
                break;
            case AddLinesTesCurveOption.DivideIntoSegments:
                _unitsStringValue = currentStringValue;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Falls back to the first listed item when the saved option is not among the applicable ones.
    /// With an empty list the result is null.
    /// </summary>
    private OptionLabel GetSelectedItem(AddLinesOptions dialogProperties)
    {
        return ComboBoxItems.FirstOrDefault(item => item.Option.Equals(dialogProperties.AddLinesOption)) ??
               ComboBoxItems.FirstOrDefault();
    }

    private IList<OptionLabel> GetComboBoxItems()
    {
        return Enum.GetValues(typeof(AddLinesTesCurveOption))
            .Cast<AddLinesTesCurveOption>()
            .Select(item => new OptionLabel(item))
            .Where(item => item.IsApplicable)
            .ToList();
    }

    public IList<OptionLabel> ComboBoxItems
    {
        get => _comboBoxItems;
        set
        {
            _comboBoxItems = value;
            OnPropertyChanged(nameof(ComboBoxItems));
        }
    }

    public OptionLabel SelectedComboBoxItem
    {
        get => _selectedComboBoxItem;
        set
        {
            _selectedComboBoxItem = value;
            // Reassigning through the setter re-runs validation for the newly selected text, which
            // updates the brush and IsAddLinesActive and raises the change for the text box.
            CountDistStringValue = GetCurrentStringValue();

            // Posts a preview update and then raises the external event; the same pair follows
            // every preview-affecting setter and command below.
            ServiceContainer.GetActiveUIDocument().PostCommand(CommandId.UpdatePreview);
            ServiceContainer.GetExternalEvent().Raise();

            OnPropertyChanged(nameof(SelectedComboBoxItem));
        }
    }

    public string CountDistStringValue
    {
        get => GetCurrentStringValue();
        set
        {
            // The text is stored before validating because IsDataValid reads it back through the
            // getter.
            SetCurrentStringValue(value);

            bool isDataValid = IsDataValid();
            TextBoxBrush = isDataValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
            IsAddLinesActive = IsInsertAvailable();

            OnPropertyChanged(nameof(CountDistStringValue));
        }
    }

    private bool IsDataValid()
    {
        switch (SelectedComboBoxItem.Option)
        {
            case AddLinesTesCurveOption.DistanceBetweenPoints:
                return IsFeetValid();
            case AddLinesTesCurveOption.DivideIntoSegments:
                return IsUnitsValid();
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Accepts only whole numbers above zero in the current culture: "3" passes, while "0", "-2"
    /// and "2.5" fail.
    /// </summary>
    private bool IsUnitsValid()
    {
        if (!int.TryParse(CountDistStringValue, out int res))
        {
            return false;
        }

        return res > 0;
    }

    private bool IsFeetValid()
    {
        if (!ServiceContainer.GetUnitConverter().TryParseValue(CountDistStringValue, InternalUnitType.Length, out double res))
        {
            return false;
        }

        // The parsed length must be strictly greater than this fixed minimum; zero or unparseable
        // text fails.
        return res > 0.002952755905511811;
    }

    public SolidColorBrush TextBoxBrush
    {
        get => _textBoxBrush;
        set
        {
            _textBoxBrush = value;
            OnPropertyChanged(nameof(TextBoxBrush));
        }
    }

    public int NumberOfLines
    {
        get => _numberOfLines;
        set
        {
            _numberOfLines = value;
            // Line and point counts both feed IsInsertAvailable, so each change re-evaluates
            // whether insertion is enabled.
            IsAddLinesActive = IsInsertAvailable();
            OnPropertyChanged(nameof(NumberOfLines));
        }
    }

    public int NumberOfPoints
    {
        get => _numberOfPoints;
        set
        {
            _numberOfPoints = value;
            IsAddLinesActive = IsInsertAvailable();
            OnPropertyChanged(nameof(NumberOfPoints));
        }
    }

    public UltimateTopographyEditTool.Common.EnumsNS.AddLinesMainMode MainMode
    {
        get => _mainMode;
        set
        {
            _mainMode = value;
            // The custom settings area is active only in CustomSettings mode.
            IsCustomSettingsActive = MainMode.Equals(UltimateTopographyEditTool.Common.EnumsNS.AddLinesMainMode.CustomSettings);
            IsAddLinesActive = IsInsertAvailable();

            ServiceContainer.GetActiveUIDocument().PostCommand(CommandId.UpdatePreview);
            ServiceContainer.GetExternalEvent().Raise();

            OnPropertyChanged(nameof(MainMode));
        }
    }

    public bool IsCustomSettingsActive
    {
        get => _isCustomSettingsActive;
        set
        {
            _isCustomSettingsActive = value;
            OnPropertyChanged(nameof(IsCustomSettingsActive));
        }
    }

    public bool IsAddLinesActive
    {
        get => _isAddLinesActive;
        set
        {
            _isAddLinesActive = value;
            OnPropertyChanged(nameof(IsAddLinesActive));
        }
    }

    private bool IsInsertAvailable()
    {
        // SmartPoint mode skips text validation. Example: SmartPoint mode with 2 lines and 5
        // points gives true even for invalid text, while another mode with text "0" gives false
        // whatever the counts.
        bool isValid = MainMode.Equals(UltimateTopographyEditTool.Common.EnumsNS.AddLinesMainMode.SmartPoint) || IsDataValid();
        return isValid && NumberOfLines > 0 && NumberOfPoints > 0;
    }

    public CurveOptionSettings BuildAddLinesSettings()
    {
        // Both values are parsed from their stored text whatever the selected option, while the
        // validity flag covers only the selected one.
        AddLinesTesCurveOption option = GetOption();
        double feetValue = GetFeetValue();
        int unitsValue = GetUnitsValue();

        return new CurveOptionSettings
        (
            option,
            feetValue,
            unitsValue,
            IsDataValid()
        );
    }

    private AddLinesTesCurveOption GetOption()
    {
        // Split lines force SmartPoints in any mode. Otherwise SmartPoint mode also yields
        // SmartPoints, and other modes use the combo choice.
        if (InsertAsSplitLines)
        {
            return AddLinesTesCurveOption.SmartPoints;
        }

        if (!MainMode.Equals(UltimateTopographyEditTool.Common.EnumsNS.AddLinesMainMode.SmartPoint))
        {
            return SelectedComboBoxItem.Option;
        }

        return AddLinesTesCurveOption.SmartPoints;
    }

    private int GetUnitsValue()
    {
        // Parsed with the invariant culture and any number style. Unparseable text falls back to
        // one segment.
        if (!int.TryParse(_unitsStringValue, NumberStyles.Any, CultureInfo.InvariantCulture, out int result))
        {
            return 1;
        }

        return result;
    }

    private double GetFeetValue()
    {
        // Unparseable text yields a distance of zero.
        if (!ServiceContainer.GetUnitConverter().TryParseValue(_feetStringValue, InternalUnitType.Length, out double result))
        {
            return 0;
        }

        return result;
    }

    public RelayCommand UndoCommand
    {
        // Each read builds a new RelayCommand, and every command here passes null as the second
        // argument.
        get { return new RelayCommand(Undo, null); }
    }

    public RelayCommand InsertCommand
    {
        get { return new RelayCommand(Insert, null); }
    }

    public RelayCommand RecalculatePointsCommand
    {
        get { return new RelayCommand(RecalculatePoints, null); }
    }

    public RelayCommand SelectCadCommand
    {
        get { return new RelayCommand(SelectCad, null); }
    }

    public RelayCommand ResetCadCommand
    {
        get { return new RelayCommand(ResetCad, null); }
    }

    public RelayCommand ShowLayersCommand
    {
        get { return new RelayCommand(ShowLayers, null); }
    }

    private void ShowLayers(object obj)
    {
        ServiceContainer.GetActiveUIDocument().PostCommand(CommandId.ShowCadLayers);
        ServiceContainer.GetExternalEvent().Raise();
    }

    private void ResetCad(object obj)
    {
        ServiceContainer.GetActiveUIDocument().PostCommand(CommandId.ResetCad);
        ServiceContainer.GetExternalEvent().Raise();
    }

    private void SelectCad(object obj)
    {
        ServiceContainer.GetActiveUIDocument().PostCommand(CommandId.SelectCad);
        ServiceContainer.GetExternalEvent().Raise();
    }

    private void RecalculatePoints(object obj)
    {
        // Does nothing while the selected text is invalid, so no preview is requested with bad
        // input.
        if (!IsDataValid())
        {
            return;
        }

        ServiceContainer.GetActiveUIDocument().PostCommand(CommandId.UpdatePreview);
        ServiceContainer.GetExternalEvent().Raise();
    }

    private void Undo(object obj)
    {
        ServiceContainer.GetActiveUIDocument().PostCommand(CommandId.Undo);
        ServiceContainer.GetExternalEvent().Raise();
    }

    private void Insert(object obj)
    {
        // Ignores the request while the active document's pick state is AddLine.
        if (ServiceContainer.GetActiveUIDocument().GetPickState().Equals(PickState.AddLine))
        {
            return;
        }

        ServiceContainer.GetActiveUIDocument().PostCommand(CommandId.Insert);
        ServiceContainer.GetExternalEvent().Raise();
    }

    public AddLinesOptions GetSettings()
    {
        // Count and distance come through the parse fallbacks, so unparseable text still yields
        // settings built from those default values.
        CurveOptionSettings dialogProperties = BuildAddLinesSettings();

        return new AddLinesOptions
        (
            MainMode,
            dialogProperties.Option,
            dialogProperties.Count,
            dialogProperties.GetDistance()
        );
    }

    public UltimateTopographyEditTool.Common.EnumsNS.AddLineSelectionCadMode CadSelectionMode
    {
        get => _cadSelectionMode;
        set
        {
            _cadSelectionMode = value;
            OnPropertyChanged(nameof(CadSelectionMode));
        }
    }

    public string CadFileName
    {
        get => _cadFileName;
        set
        {
            _cadFileName = value;
            OnPropertyChanged(nameof(CadFileName));
        }
    }

    public bool InsertAsSplitLines
    {
        get => _insertAsSplitLines;
        set
        {
            _insertAsSplitLines = value;
            OnPropertyChanged(nameof(InsertAsSplitLines));

            // In SmartPoint mode GetOption already returns SmartPoints, so toggling the flag
            // cannot change the result and no preview update is posted.
            if (MainMode.Equals(UltimateTopographyEditTool.Common.EnumsNS.AddLinesMainMode.SmartPoint))
            {
                return;
            }

            ServiceContainer.GetActiveUIDocument().PostCommand(CommandId.UpdatePreview);
            ServiceContainer.GetExternalEvent().Raise();
        }
    }
}
