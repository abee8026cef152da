/*
 * View model for the add-lines panel, binding a mode, a tessellation option, a count or distance
 * text box and line and point counts to the view. Count and distance are kept as separate strings,
 * and the text box shows and edits whichever one the selected option names. Each edit re-validates
 * the shown value, recolours the text box and recomputes IsAddLinesActive. Changing the option or
 * the main mode, and most commands, set a command on the mode service and then run the command
 * runner. BuildAddLinesRequest and BuildSettings turn the current state back into request and
 * settings objects.
 */
#pragma warning disable CS0165
#pragma warning disable CS0219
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

internal sealed partial class AddLinesViewModel : INotifyPropertyChanged
{
    private IList<ComboBoxItem> _comboBoxItems;
    private ComboBoxItem _selectedComboBoxItem;
    /// <summary>
    /// Count and distance strings are both kept, so switching option keeps what was typed for the
    /// other one.
    /// </summary>
    private string _countString;
    private string _distString;
    private SolidColorBrush _textBoxBrush;
    private int _numberOfLines;
    private int _numberOfPoints;
    private AddLinesMode _mainMode;
    private bool _isCustomSettingsActive;
    private bool _isAddLinesActive;
    private CadSelectionKind _cadSelectionMode;
    private string _cadFileName;
    private bool _insertAsSplitLines;

    public AddLinesViewModel() { }
    /// <summary>
    /// Order matters: SetStrings fills the backing strings before the SelectedComboBoxItem setter
    /// reads them, and ComboBoxItems must exist before the saved selection is looked up. The
    /// selection and MainMode setters each run the command runner during construction.
    /// </summary>
    public AddLinesViewModel(AddLinesSettings aD)
    {
        SetStrings(aD);
        ComboBoxItems = GetComboBoxItems();
        SelectedComboBoxItem = GetSelectedComboBoxItem(aD);
        NumberOfLines = 0;
        NumberOfPoints = 0;
        MainMode = aD.GetMainMode();
        CadSelectionMode = CadSelectionKind.Ini;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected void OnPropertyChanged(string memberName)
    {
        var handler = PropertyChanged;
        handler?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }

    /// <summary>
    /// Writes the backing fields directly, so no validation, brush or notification happens here.
    /// The count uses ToString, and the distance is formatted by the unit service as a length.
    /// </summary>
    private void SetStrings(AddLinesSettings aD)
    {
        _countString = aD.GetCount().ToString();
        _distString = AppServiceLocator.GetUnitService().Convert(aD.GetDistance(), InternalUnitType.Length);
    }

    /// <summary>
    /// Options other than the two handled here, such as SmartPoints, throw.
    /// </summary>
    private string CurrentStringValueToShow
    {
        get
        {
            switch (SelectedComboBoxItem.Option)
            {
                case AddLinesTesCurveOption.DistanceBetweenPoints:
                    return _distString;
                case AddLinesTesCurveOption.DivideIntoSegments:
                    return _countString;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    private void SetCurrentStringValue(string value)
    {
        switch (SelectedComboBoxItem.Option)
        {
            case AddLinesTesCurveOption.DistanceBetweenPoints:
                _distString = value;
                break;
            case AddLinesTesCurveOption.DivideIntoSegments:
                _countString = value;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Falls back to the first item when the saved option has no item, and yields null when the
    /// list is empty.
    /// </summary>
    private ComboBoxItem GetSelectedComboBoxItem(AddLinesSettings aD)
    {
        var find = ComboBoxItems.FirstOrDefault(a => a.Option.Equals(aD.Option));
        return find ?? ComboBoxItems.FirstOrDefault();
    }

    /// <summary>
    /// One item per enum value; values for which GetComboItem returns null get no item.
    /// </summary>
    private IList<ComboBoxItem> GetComboBoxItems()
    {
        return Enum.GetValues(typeof(AddLinesTesCurveOption)).Cast<AddLinesTesCurveOption>().Select(GetComboItem).Where(i => i != null).ToList();
    }

    public IList<ComboBoxItem> ComboBoxItems
    {
        get => _comboBoxItems;
        set { _comboBoxItems = value; OnPropertyChanged(nameof(ComboBoxItems)); }
    }
    public ComboBoxItem SelectedComboBoxItem
    {
        get => _selectedComboBoxItem;
        // Reassigning CountDistStringValue re-validates the newly shown string and refreshes the
        // brush and IsAddLinesActive for the new option.
        set
        {
            _selectedComboBoxItem = value;
            CountDistStringValue = CurrentStringValueToShow;
            AppServiceLocator.GetModeService().Current(AppCommand.AddLinesActivating);
            AppServiceLocator.GetCommandRunner().Run();
            OnPropertyChanged(nameof(SelectedComboBoxItem));
        }
    }

    public string CountDistStringValue
    {
        get => CurrentStringValueToShow;
        // The value is stored in the string of the selected option before validation, because the
        // validators read it back through the getter.
        set
        {
            SetCurrentStringValue(value);
            var isValid = IsValidAddLinesValue();
            TextBoxBrush = isValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
            IsAddLinesActive = CheckIsActive();
            OnPropertyChanged(nameof(CountDistStringValue));
        }
    }

    private bool IsValidAddLinesValue()
    {
        switch (SelectedComboBoxItem.Option)
        {
            case AddLinesTesCurveOption.DistanceBetweenPoints:
                return IsValidDistance();
            case AddLinesTesCurveOption.DivideIntoSegments:
                return IsValidCount();
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Parses with int.TryParse defaults, while GetCount parses with invariant culture and
    /// NumberStyles.Any; "0" or "-2" are invalid here.
    /// </summary>
    private bool IsValidCount()
    {
        if (!int.TryParse(CountDistStringValue, out int intValue))
            return false;
        return intValue > 0;
    }

    /// <summary>
    /// The text must convert through the unit service as a length and exceed a fixed minimum, so
    /// zero and negative distances fail.
    /// </summary>
    private bool IsValidDistance()
    {
        if (!AppServiceLocator.GetUnitService().Convert(CountDistStringValue, InternalUnitType.Length, out double doubleValue))
            return false;
        return doubleValue > 0.002952755905511811;
    }

    public SolidColorBrush TextBoxBrush
    {
        get => _textBoxBrush;
        set { _textBoxBrush = value; OnPropertyChanged(nameof(TextBoxBrush)); }
    }

    public int NumberOfLines
    {
        get => _numberOfLines;
        set
        {
            _numberOfLines = value;
            IsAddLinesActive = CheckIsActive();
            OnPropertyChanged(nameof(NumberOfLines));
        }
    }

    public int NumberOfPoints
    {
        get => _numberOfPoints;
        set
        {
            _numberOfPoints = value;
            IsAddLinesActive = CheckIsActive();
            OnPropertyChanged(nameof(NumberOfPoints));
        }
    }

    /// <summary>
    /// Besides toggling the custom-settings flag, each change re-checks activation and runs the
    /// add-lines command again.
    /// </summary>
    public AddLinesMode MainMode
    {
        get => _mainMode;
        set
        {
            _mainMode = value;
            IsCustomSettingsActive = MainMode.Equals(AddLinesMode.CustomSettings);
            IsAddLinesActive = CheckIsActive();
            AppServiceLocator.GetModeService().Current(AppCommand.AddLinesActivating);
            AppServiceLocator.GetCommandRunner().Run();
            OnPropertyChanged(nameof(MainMode));
        }
    }

    public bool IsCustomSettingsActive
    {
        get => _isCustomSettingsActive;
        set { _isCustomSettingsActive = value; OnPropertyChanged(nameof(IsCustomSettingsActive)); }
    }

    public bool IsAddLinesActive
    {
        get => _isAddLinesActive;
        set { _isAddLinesActive = value; OnPropertyChanged(nameof(IsAddLinesActive)); }
    }

    /// <summary>
    /// SmartPoint mode skips value validation. For example, SmartPoint with 3 lines and 0 points
    /// gives false, and 3 lines with 4 points gives true.
    /// </summary>
    private bool CheckIsActive()
    {
        if (MainMode.Equals(AddLinesMode.SmartPoint) || IsValidAddLinesValue())
            if (NumberOfLines > 0)
                return NumberOfPoints > 0;
        return false;
    }

    /// <summary>
    /// SmartPoint mode forces the SmartPoints option. Distance and count are always both parsed,
    /// and the validity flag still checks the selected option's string.
    /// </summary>
    public AddLinesRequest BuildAddLinesRequest()
    {
        var option = MainMode.Equals(AddLinesMode.SmartPoint) ? AddLinesTesCurveOption.SmartPoints : SelectedComboBoxItem.Option;
        var distance = GetDistance();
        var count = GetCount();
        return new AddLinesRequest(option, distance, count, IsValidAddLinesValue());
    }

    /// <summary>
    /// Falls back to 1 when parsing fails, and returns negative or zero values unchanged if they
    /// parse.
    /// </summary>
    private int GetCount()
    {
        if (!int.TryParse(_countString, NumberStyles.Any, CultureInfo.InvariantCulture, out int intValue))
            return 1;
        return intValue;
    }

    /// <summary>
    /// Yields 0 when the unit service cannot convert the text.
    /// </summary>
    private double GetDistance()
    {
        if (!AppServiceLocator.GetUnitService().Convert(_distString, InternalUnitType.Length, out double doubleValue))
            return 0;
        return doubleValue;
    }

    /// <summary>
    /// Each read of a command property builds a new RelayCommand, passing null as its second
    /// argument.
    /// </summary>
    public RelayCommand UndoCommand => new RelayCommand(OnUndo, null);
    public RelayCommand InsertCommand => new RelayCommand(OnInsert, null);

    public RelayCommand RecalculatePointsCommand => new RelayCommand(OnRecalculatePoints, null);
    public RelayCommand SelectCadCommand => new RelayCommand(OnSelectCad, null);
    public RelayCommand ResetCadCommand => new RelayCommand(OnResetCad, null);
    public RelayCommand ShowLayersCommand => new RelayCommand(OnShowLayers, null);

    private void OnShowLayers(object obj)
    {
        AppServiceLocator.GetModeService().Current(AppCommand.ConvertCDSFActivating);
        AppServiceLocator.GetCommandRunner().Run();
    }

    private void OnResetCad(object obj)
    {
        AppServiceLocator.GetModeService().Current(AppCommand.ConvertResetCadActivating);
        AppServiceLocator.GetCommandRunner().Run();
    }

    private void OnSelectCad(object obj)
    {
        AppServiceLocator.GetModeService().Current(AppCommand.ConvertCadActivating);
        AppServiceLocator.GetCommandRunner().Run();
    }

    private void OnRecalculatePoints(object obj)
    {
        // Does nothing while the shown value is invalid.
        if (!IsValidAddLinesValue())
            return;
        AppServiceLocator.GetModeService().Current(AppCommand.AddLinesActivating);
        AppServiceLocator.GetCommandRunner().Run();
    }

    private void OnUndo(object obj)
    {
        AppServiceLocator.GetModeService().Current(AppCommand.UndoActivating);
        AppServiceLocator.GetCommandRunner().Run();
    }

    private void OnInsert(object obj)
    {
        // Insert is ignored while the mode service is in the WaitingInput state.
        if (AppServiceLocator.GetModeService().Current().Equals(AppState.WaitingInput))
            return;
        AppServiceLocator.GetModeService().Current(AppCommand.DoneActivating);
        AppServiceLocator.GetCommandRunner().Run();
    }

    public AddLinesSettings BuildSettings()
    {
        var request = BuildAddLinesRequest();
        // The count comes from the request, with its fallback of 1, and the distance is parsed
        // again from its string.
        return new AddLinesSettings(MainMode, request.Option, request.Count, GetDistance());
    }

    /// <summary>
    /// Set to Ini by the constructor; this class only stores and notifies it.
    /// </summary>
    public CadSelectionKind CadSelectionMode
    {
        get => _cadSelectionMode;
        set { _cadSelectionMode = value; OnPropertyChanged(nameof(CadSelectionMode)); }
    }

    public string CadFileName
    {
        get => _cadFileName;
        set { _cadFileName = value; OnPropertyChanged(nameof(CadFileName)); }
    }

    public bool InsertAsSplitLines
    {
        get => _insertAsSplitLines;
        set { _insertAsSplitLines = value; OnPropertyChanged(nameof(InsertAsSplitLines)); }
    }

}
