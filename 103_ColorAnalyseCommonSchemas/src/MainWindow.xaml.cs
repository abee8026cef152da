/*
 * A WPF view model for editing colour range schemas used by Revit slope and elevation analyses.
 * The constructor loads every schema into a cache and selects an analysis type; that selection
 * filters the cache into CurrentSchemas, which selects a schema, which fills the start/end values,
 * legend rows, colour scheme, base point and creation-rule fields from it. Edits to the bounds or
 * rule enable Recalculate, which writes the values back into the schema and rebuilds the legend
 * rows. Apply, OK and Delete register an AnalysisPhase with the filter registry and call Esc on
 * the key-press service; the work for that phase is not done in this class. Selection setters ask
 * before discarding pending edits and restore the old choice through the dispatcher when the user
 * declines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.Entities.PressKeyNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.Misc;
using EnvironmentTextBox;
using Color = Autodesk.Revit.DB.Color;

internal sealed class ColorSchemeEditorViewModel : INotifyPropertyChanged
{
    private IList<AnalysisTypeDescriptor> _analysTypeElements;
    private AnalysisTypeDescriptor _selectedAnalysTypeElement;
    private bool _isAnalysTypeComboBoxAvailable;
    /// <summary>
    /// Every schema of every analysis type; name uniqueness checks and Duplicate/Remove act on this
    /// list.
    /// </summary>
    private IList<EnvRangeSchema> _schemeCache;
    /// <summary>
    /// Only the cached schemas whose AnalysType matches the selected analysis type; rebuilt from
    /// _schemeCache whenever the type changes.
    /// </summary>
    private IList<EnvRangeSchema> _currentSchemas;
    private EnvRangeSchema _selectedSchema;
    /// <summary>
    /// One-shot bypass flag: when set, the next SelectedSchema or SelectedAnalysTypeElement
    /// assignment stores the value without prompting and then clears the flag.
    /// </summary>
    private bool _noCheck;
    private IList<LegendItem> _rangeElementForDisplays;
    private LegendItem _selectedRangeElementForDisplays;
    private ListCollectionView _elevationBaseItems;
    private ElevationPoint _selectedElevationBase;
    private bool _isElevationBaseComboBoxAvailable;
    /// <summary>
    /// Start value as shown to the user, relative to the base elevation; _startValue_ holds the
    /// same bound in internal units without the base offset.
    /// </summary>
    private double _startValue;
    private double _endValue;
    private Document _document;
    private InternalUnitType _internalUnitTypeForEnvBoxes;
    private IList<ColorScheme> _colorSchemes;
    private ColorScheme _selectedColorScheme;
    private IList<SchemaRuleItem> _schemaCreationRuleElements;
    private SchemaRuleItem _selectedSchemaCreationRule;
    private Visibility _numberOfRangesVisibility;
    private Visibility _rangeIntervalVisibility;
    private readonly UIApplication _uiApplication_;
    private bool _isDeleteButtonEnabled;
    /// <summary>
    /// Internal start bound that Recalculate writes into the schema; always equals _startValue plus
    /// GetInternalBaseElevation() when set from the UI.
    /// </summary>
    private double _startValue_;
    private double _endValue_;
    private int _numberOfRanges;
    private double _rangeInterval;
    private readonly IColorPalette _colorPalette;
    private readonly IPressKey _pressKey;
    private readonly IFilterRegistry _filterRegistry;
    private readonly ColorScheme _userColorScheme_;
    /// <summary>
    /// Re-entrancy guard raised while the colour-change confirmation box is open, so the binding
    /// updates it triggers are ignored by the SelectedColorScheme setter.
    /// </summary>
    private bool _changingMessageBox_;
    private readonly IMultilangProvider _multiLanManager_;
    private bool _isClosedByOk;
    private bool _isRecalculateSchemeEnabled;
    private bool _isApplyEnabled;

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    #region Commands

    #region Commands for OK/Cancel window buttons

    /// <summary>
    /// Each get creates a new command instance; the argument is an optional refresh callback that
    /// is run after the action.
    /// </summary>
    public RelayCommand<IRefreshCommand> CancelCommand => new RelayCommand<IRefreshCommand>(Cancel);

    public RelayCommand<IRefreshCommand> OkCommand => new RelayCommand<IRefreshCommand>(AcceptAndClose);

    public RelayCommand<IRefreshCommand> ApplyCommand => new RelayCommand<IRefreshCommand>(Apply);

    /// <summary>
    /// Keeps the window open: disables Apply until the next edit, registers the UpdateRanges phase
    /// and sends Esc through the key-press service.
    /// </summary>
    private void Apply(IRefreshCommand obj)
    {
        IsApplyEnabled = false;
        _filterRegistry.Register(AnalysisPhase.UpdateRanges);
        _pressKey.Esc();
    }

    /// <summary>
    /// IsClosedByOk is set before the phase is registered so that code reading it after the window
    /// closes sees the OK outcome; the refresh callback runs last, if one was supplied.
    /// </summary>
    private void AcceptAndClose(IRefreshCommand x)
    {
        IsClosedByOk = true;
        _filterRegistry.Register(AnalysisPhase.UpdateRangesAndEdit);
        _pressKey.Esc();
        x?.Execute();
    }

    /// <summary>
    /// Cancel registers no phase and changes no state; it only runs the supplied refresh callback.
    /// </summary>
    private void Cancel(IRefreshCommand obj)
    {
        obj?.Execute();
    }

    #endregion

    #region Commands on schemes toolbar

    public RelayCommand RenameCommand => new RelayCommand(Rename, null);

    public RelayCommand DuplicateCommand => new RelayCommand(Duplicate, null);

    public RelayCommand DeleteCommand => new RelayCommand(Delete, null);

    #endregion

    public RelayCommand ShowColorPickerCommand => new RelayCommand(ShowColorPicker, null);


    /// <summary>
    /// Validators for the per-row start and end text boxes; they receive the sending text box and
    /// the proposed value.
    /// </summary>
    public RelayCommandWithSender CheckStartValueAction => new RelayCommandWithSender(IsStartValueValid);

    public RelayCommandWithSender CheckEndValueAction => new RelayCommandWithSender(IsEndValueValid);

    #region Schema Editing Block

    public RelayCommand RecalculateCommand => new RelayCommand(Recalculate, null);

    /// <summary>
    /// Pushes the edited bounds and creation rule into the selected schema, asks it to regenerate
    /// its values and rebuilds the legend rows from it.
    /// </summary>
    private void Recalculate(object obj)
    {
        // Evaluated before the schema is changed: true when the schema currently holds exactly 2
        // ranges, the rule is NumberOfRanges and the user entered a non-zero count, in which case
        // the whole method runs once more at the end.
        var recalculateAgain = SelectedSchema.NumberOfRanges == 2 &&
                               SelectedSchemaCreationRuleElement.GetRule().Equals(SchemaCreationRule.NumberOfRanges) &&
                               NumberOfRanges != 0;

        SelectedSchema.SetStartValue(_startValue_);
        SelectedSchema.SetEndValue(_endValue_);

        SelectedSchema.SetCreationRule(SelectedSchemaCreationRuleElement.GetRule());

        switch (SelectedSchema.SchemaCreationRule)
        {
            case SchemaCreationRule.NumberOfRanges:
                // The UI count is the schema count minus 2 (see the SelectedSchema setter), so 2
                // is added back: entering 3 stores 5 ranges in the schema.
                SelectedSchema.SetNumberOfRanges(NumberOfRanges + 2);
                break;
            case SchemaCreationRule.RangeInterval:
                SelectedSchema.SetRangeInterval(RangeInterval);
                break;
            default:
                // Only the two rules offered by CreateSchemaCreationRuleElements are handled; any
                // other value throws.
                throw new ArgumentOutOfRangeException();
        }

        SelectedSchema.UpdateValues();

        RangeElementForDisplays = SelectedSchema.CollectAllElements(Document);

        // With a count of 0 the start value is re-read from the regenerated schema, and its
        // display value is its first value minus the schema's base elevation, e.g. 105 - 100 = 5.
        if (SchemaCreationRule.NumberOfRanges.Equals(SelectedSchema.SchemaCreationRule) && NumberOfRanges == 0)
        {
            _startValue_ = SelectedSchema.Values[0];
            _startValue = SelectedSchema.Values[0] - SelectedSchema.GetBaseElevation();
            RaisePropertyChanged(nameof(StartValue));
        }

        // The edits are now in the schema, so Recalculate is disabled and Apply becomes available.
        IsRecalculateSchemeEnabled = false;

        IsApplyEnabled = true;

        if (recalculateAgain)
            Recalculate(null);
    }

    /// <summary>
    /// Accepts a new end value for a legend row: it must exceed that row's start and stay below the
    /// next row's end; text boxes that are not visible are not checked.
    /// </summary>
    private bool IsEndValueValid(ValueTuple<object, double> arg)
    {
        var sender = arg.Item1 as EnvTextBox;
        if (!sender.Visibility.Equals(Visibility.Visible)) return true;
        // The row item is found two visual-tree levels above the text box, at the ContentPresenter
        // whose DataContext is the LegendItem.
        var test2 = VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(sender)) as ContentPresenter;
        var dataContext = test2.DataContext as LegendItem;

        if (!IsGreaterThanStart(dataContext, arg.Item2)) return false;

        var tmpIndexOf = RangeElementForDisplays.IndexOf(dataContext);

        // For slope analysis the first row's end may not be negative.
        if (tmpIndexOf == 0 && SelectedAnalysTypeElement.GetAnalysType() == AnalysType.Slope && arg.Item2 < 0)
        {
            return false;
        }

        var nextIndex = tmpIndexOf + 1;

        // The last row has no next row, so an end value typed there is always rejected.
        if (nextIndex > RangeElementForDisplays.Count - 1)
            return false;

        var nextElement = RangeElementForDisplays[nextIndex];

        // Example: row start 2, next row end 10 — a value of 5 passes, 10 fails because the
        // comparison is strict.
        var result = IsLessThanEnd(nextElement, arg.Item2);

        return result;
    }

    /// <summary>
    /// Mirror of IsEndValueValid for start values: the value must be below the row's end and above
    /// the previous row's start.
    /// </summary>
    private bool IsStartValueValid(ValueTuple<object, double> arg)
    {
        var sender = arg.Item1 as EnvTextBox;
        if (!sender.Visibility.Equals(Visibility.Visible)) return true;
        var test2 = VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(sender)) as ContentPresenter;
        var dataContext = test2.DataContext as LegendItem;

        if (!IsLessThanEnd(dataContext, arg.Item2)) return false;

        // For slope analysis the row at index 1, whose start follows the first row, may not take a
        // negative start.
        if (RangeElementForDisplays.IndexOf(dataContext) == 1)
            if (SelectedAnalysTypeElement.GetAnalysType() == AnalysType.Slope && arg.Item2 < 0)
            {
                return false;
            }

        var prevIndex = RangeElementForDisplays.IndexOf(dataContext) - 1;

        // Index 0 has no previous row, and a row not in the list gives -2, so both are rejected.
        if (prevIndex < 0)
            return false;

        var prevElement = RangeElementForDisplays[prevIndex];

        var result = IsGreaterThanStart(prevElement, arg.Item2);

        return result;
    }

    /// <summary>
    /// A row without a start value places no lower bound on the value.
    /// </summary>
    private bool IsGreaterThanStart(LegendItem currentElement, double value)
    {
        if (!currentElement.HasStartValue) return true;

        return value > currentElement.StartValueForDisplayDouble;
    }

    /// <summary>
    /// A row without an end value places no upper bound on the value.
    /// </summary>
    private bool IsLessThanEnd(LegendItem currentElement, double value)
    {
        if (!currentElement.HasEndValue) return true;

        return value < currentElement.EndValueForDisplayDouble;
    }


    public RelayCommandWithResult CheckNumberOfRangesCommand => new RelayCommandWithResult(IsNumberOfRangesValid);

    /// <summary>
    /// Accepts 0 and every positive value; anything greater than -double.Epsilon is only
    /// non-negative numbers, so -0.5 fails and 0 passes.
    /// </summary>
    private bool IsNumberOfRangesValid(double arg)
    {
        return arg > -double.Epsilon;
    }


    /// <summary>
    /// Opens the Revit colour dialog for one legend row; a cancel or an unchanged colour leaves
    /// everything as it was, and the dialog is disposed in every case.
    /// </summary>
    private void ShowColorPicker(object param)
    {
        var colorSelectionDialog = new ColorSelectionDialog();
        try
        {
            var elem = param as LegendItem;
            colorSelectionDialog.OriginalColor = elem.GetColor();

            var dialogResult = colorSelectionDialog.Show();
            if (dialogResult.Equals(ItemSelectionDialogResult.Canceled)) return;

            var areEqualColors = AreColorsEqual(elem.GetColor(), colorSelectionDialog.SelectedColor);

            if (areEqualColors)
                return;

            // The scheme is switched to the palette from the colour service before the row colour
            // is set, since a hand-picked colour no longer matches the previous named scheme.
            var userColorScheme = _colorPalette.GetPalette();

            SelectedColorScheme = userColorScheme;

            elem.SetColor(colorSelectionDialog.SelectedColor);

            IsApplyEnabled = true;
        }
        finally
        {
            colorSelectionDialog.Dispose();
        }
    }

    /// <summary>
    /// Writes the field directly, so none of the SelectedColorScheme setter's prompt or schema
    /// update runs; an unknown id leaves the selection null.
    /// </summary>
    private void SelectColorSchemeById(string schemeUniqueId)
    {
        _selectedColorScheme = ColorSchemes.FirstOrDefault(x => x.UniqueId.Equals(schemeUniqueId));

        RaisePropertyChanged(nameof(SelectedColorScheme));
    }

    /// <summary>
    /// Compares only the red, green and blue components of the two colours.
    /// </summary>
    private bool AreColorsEqual(Color color1, Color color2)
    {
        var r1 = color1.Red;
        var g1 = color1.Green;
        var b1 = color1.Blue;

        var r2 = color2.Red;
        var g2 = color2.Green;
        var b2 = color2.Blue;

        return r1 == r2 && g1 == g2 && b1 == b2;
    }

    /// <summary>
    /// Only allowed while more than one schema of the current type exists; the schema itself is not
    /// removed here, only the DeleteAnalysis phase is registered and Esc is sent.
    /// </summary>
    private void Delete(object obj)
    {
        if (CurrentSchemas.Count > 1)
        {
            _filterRegistry.Register(AnalysisPhase.DeleteAnalysis);
            _pressKey.Esc();
        }
    }

    /// <summary>
    /// Pending, unrecalculated edits are discarded after confirmation; they are cleared before the
    /// new schema is selected so the SelectedSchema setter does not ask again.
    /// </summary>
    private void Duplicate(object obj)
    {
        if (IsRecalculateSchemeEnabled)
        {
            var dialogResult = ConfirmDiscardChanges();

            if (!dialogResult)
                return;
        }

        IsRecalculateSchemeEnabled = false;

        // The localizer service is given the current name and all cached names and returns the
        // chosen name, or null when the user cancels.
        var copyResult = IoCContainer.ResolveMain<IStringLocalizer>().Localize(
            _uiApplication_, SelectedSchema.Name,
            _schemeCache.Select(x => x.Name).ToList(), NameConflictAction.Duplicate);

        if (copyResult == null)
            return;

        // Uniqueness is checked against every cached schema, including those of the other analysis
        // type.
        if (!IsSchemeNameUnique(copyResult))
        {
            NotifySchemeNameExists();
            return;
        }

        var newSchema = SelectedSchema.Duplicate(copyResult);

        _schemeCache.Add(newSchema);

        // The cache is kept sorted by name, as is the current list below.
        _schemeCache = _schemeCache.OrderBy(x => x.Name).ToList();

        // The CurrentSchemas setter first selects the first matching schema; the next line then
        // selects the new copy.
        CurrentSchemas = CurrentSchemas.Append(newSchema).OrderBy(x => x.Name)
            .ToList();

        SelectedSchema = newSchema;

        IsApplyEnabled = true;
    }

    /// <summary>
    /// Renames the selected schema in place; a cancelled dialog, an unchanged name or a name
    /// already in the cache leaves it as it was.
    /// </summary>
    private void Rename(object obj)
    {
        var dialogResult = IoCContainer.ResolveMain<IStringLocalizer>().Localize(
            _uiApplication_, SelectedSchema.Name,
            _schemeCache.Select(x => x.Name).ToList(), NameConflictAction.Rename);

        if (dialogResult == null)
            return;

        if (SelectedSchema.Name.Equals(dialogResult))
            return;

        if (!IsSchemeNameUnique(dialogResult))
        {
            NotifySchemeNameExists();
            return;
        }

        SelectedSchema.SetName(dialogResult);

        IsApplyEnabled = true;
    }

    private void NotifySchemeNameExists()
    {
        IoCContainer.ResolveMain<ISettingsNameSetter>();
    }

    /// <summary>
    /// Exact, case-sensitive comparison with every cached schema name.
    /// </summary>
    private bool IsSchemeNameUnique(string newSchemeName)
    {
        return !_schemeCache.Any(x => x.Name.Equals(newSchemeName));
    }

    #endregion

    #endregion

    /// <summary>
    /// Call order matters: ColorSchemes, _userColorScheme_, ElevationBaseItems and Document must
    /// exist before SelectedAnalysTypeElement is set, because that assignment goes on to select a
    /// schema, which reads all of them.
    /// </summary>
    public ColorSchemeEditorViewModel(UIApplication uiApplication, AnalysType analysType, bool isAnalysTypeComboBoxAvailable,
        IList<EnvRangeSchema> schemes1)
    {
        _noCheck = false;
        _uiApplication_ = uiApplication;
        _changingMessageBox_ = false;
        _multiLanManager_ = IoCContainer.ResolveMain<IMultilangProvider>();
        _pressKey = IoCContainer.ResolveMain<IPressKey>();
        _filterRegistry = IoCContainer.ResolveMain<IFilterRegistry>();

        IsClosedByOk = false;
        // Rule items are built before any schema is selected, since selecting a schema looks up
        // its rule in this list.
        SchemaCreationRuleElements = CreateSchemaCreationRuleElements();

        _colorPalette = IoCContainer.ResolveMain<IColorPalette>();

        Document = uiApplication.ActiveUIDocument.Document;

        _schemeCache = schemes1;
        ElevationBaseItems = CreateElevationBaseItems();

        ColorSchemes = _colorPalette.GetAllSchemes();

        _userColorScheme_ = ColorSchemes.FirstOrDefault(x => x.IsCustom);

        AnalysTypeElements = CreateAnalysTypeElements();

        SelectedAnalysTypeElement = AnalysTypeElements.FirstOrDefault(x => x.GetAnalysType().Equals(analysType));


        // The type combo box can be locked by the caller, e.g. when the editor is opened for one
        // analysis type.
        IsAnalysTypeComboBoxAvailable = isAnalysTypeComboBoxAvailable;

        IsRecalculateSchemeEnabled = false;

        // Reset at the end because selecting the initial schema sets Apply through
        // OnValidityChanged and the base-point setter.
        IsApplyEnabled = false;
    }

    private IList<SchemaRuleItem> CreateSchemaCreationRuleElements()
    {
        return new[] { SchemaCreationRule.NumberOfRanges, SchemaCreationRule.RangeInterval }
            .Select(x => new SchemaRuleItem(x)).ToList();
    }

    /// <summary>
    /// Base points from the topo exporter, grouped by their TypeName property for display in the
    /// combo box.
    /// </summary>
    private ListCollectionView CreateElevationBaseItems()
    {
        var list = new ListCollectionView(IoCContainer.ResolveMain<ITopoExporter>()
            .GetPoints().ToList());

        list.GroupDescriptions?.Add(new PropertyGroupDescription("TypeName"));

        return list;
    }

    private IList<AnalysisTypeDescriptor> CreateAnalysTypeElements()
    {
        return new[] { AnalysType.Slope, AnalysType.Elevation }.Select(x => new AnalysisTypeDescriptor(x)).ToList();
    }

    #region Type

    public IList<AnalysisTypeDescriptor> AnalysTypeElements
    {
        get => _analysTypeElements;
        set
        {
            _analysTypeElements = value;
            RaisePropertyChanged(nameof(AnalysTypeElements));
        }
    }

    /// <summary>
    /// Changing the analysis type refilters the schemas, switches the units of the value boxes and
    /// enables the base-point combo only for elevation analysis.
    /// </summary>
    public AnalysisTypeDescriptor SelectedAnalysTypeElement
    {
        get => _selectedAnalysTypeElement;
        set
        {
            // Path used by the deferred restore below: it puts the previous type back without a
            // new prompt or a schema reload.
            if (_noCheck)
            {
                _selectedAnalysTypeElement = value;
                _noCheck = false;
                RaisePropertyChanged(nameof(SelectedAnalysTypeElement));
                return;
            }

            if (IsRecalculateSchemeEnabled)
            {
                var selectedType = _selectedAnalysTypeElement;

                var dialogResult = ConfirmDiscardChanges();

                if (!dialogResult)
                {
                    // The user kept the pending edits, so the previous type is restored later
                    // through the dispatcher, after the current binding update completes; the
                    // field is cleared meanwhile.
                    Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
                    {
                        _noCheck = true;
                        SelectedAnalysTypeElement = selectedType;
                    }));
                    _selectedAnalysTypeElement = null;
                    return;
                }
            }

            _selectedAnalysTypeElement = value;

            IsRecalculateSchemeEnabled = false;

            IsElevationBaseComboBoxAvailable = SelectedAnalysTypeElement.GetAnalysType() == AnalysType.Elevation;

            InternalUnitTypeForEnvBoxes = SelectedAnalysTypeElement.GetInternalUnitType();

            CurrentSchemas = _schemeCache.Where(MatchesSelectedAnalysType).ToList();

            RaisePropertyChanged(nameof(SelectedAnalysTypeElement));
        }
    }

    public bool IsAnalysTypeComboBoxAvailable
    {
        get => _isAnalysTypeComboBoxAvailable;
        set
        {
            _isAnalysTypeComboBoxAvailable = value;
            RaisePropertyChanged(nameof(IsAnalysTypeComboBoxAvailable));
        }
    }

    /// <summary>
    /// Setting the list also selects its first schema of the selected type (or null when empty) and
    /// enables Delete only when more than one schema remains.
    /// </summary>
    public IList<EnvRangeSchema> CurrentSchemas
    {
        get => _currentSchemas;
        set
        {
            _currentSchemas = value;

            SelectedSchema = CurrentSchemas.FirstOrDefault(IsSchemaOfSelectedAnalysType);

            IsDeleteButtonEnabled = CurrentSchemas.Count > 1;

            RaisePropertyChanged(nameof(CurrentSchemas));
        }
    }

    /// <summary>
    /// Loads the chosen schema into every editor field; the Apply state seen on entry is kept if it
    /// was off, because the loading steps set it to true.
    /// </summary>
    public EnvRangeSchema SelectedSchema
    {
        get => _selectedSchema;
        set
        {
            var isApplyEnabled = IsApplyEnabled;

            // Restore path used by the deferred revert below; no events are rewired and no fields
            // are reloaded.
            if (_noCheck)
            {
                _selectedSchema = value;
                _noCheck = false;
                RaisePropertyChanged(nameof(SelectedSchema));
                return;
            }

            if (IsRecalculateSchemeEnabled)
            {
                var selectedSchema = _selectedSchema;

                var dialogResult = ConfirmDiscardChanges();

                if (!dialogResult)
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
                    {
                        _noCheck = true;
                        SelectedSchema = selectedSchema;
                    }));
                    _selectedSchema = null;
                    return;
                }
            }

            // The event handlers are moved from the old schema to the new one;
            // ResubscribeValidityChanged reads SelectedSchema, so it must run before the field is
            // replaced.
            UnsubscribeValueChanged(_selectedSchema);

            ResubscribeValidityChanged(value);

            _selectedSchema = value;

            if (value == null)
            {
                RaisePropertyChanged(nameof(SelectedSchema));
                return;
            }

            // The base point is chosen before the legend rows are built; both setters call
            // ApplyBaseElevation, which needs the new schema already in _selectedSchema.
            SelectedElevationBaseItem = ElevationBaseItems.Cast<ElevationPoint>()
                .FirstOrDefault(MatchesSchemaElevationBase);

            RangeElementForDisplays = SelectedSchema.CollectAllElements(Document);

            OnValidityChanged();

            var internalBaseElevation = GetInternalBaseElevation();

            // Internal bounds are the first and last schema values; the shown values subtract the
            // base elevation, e.g. first value 105 with base 100 shows 5.
            _startValue_ = SelectedSchema.Values.FirstOrDefault();
            _startValue = _startValue_ - internalBaseElevation;

            RaisePropertyChanged(nameof(StartValue));

            _selectedSchema.StartValueChanged += OnSchemaStartValueChanged;

            _endValue_ = SelectedSchema.Values.LastOrDefault();
            _endValue = _endValue_ - internalBaseElevation;

            RaisePropertyChanged(nameof(EndValue));

            _selectedSchema.EndValueChanged += OnSchemaEndValueChanged;

            var colorScheme = ColorSchemes.FirstOrDefault(MatchesSchemaColorScheme);

            // A schema whose colour scheme id is not in the list gets an empty id, which leaves no
            // colour scheme selected.
            SelectColorSchemeById(colorScheme?.UniqueId ?? string.Empty);

            _userColorScheme_.IsVisible = colorScheme?.IsCustom ?? false;

            // The UI shows the schema's range count minus 2; a schema with 5 ranges shows 3. These
            // helpers write the fields directly, so they do not enable Recalculate.
            SetNumberOfRangesFromSchema(SelectedSchema.NumberOfRanges - 2);

            SetRangeIntervalFromSchema(SelectedSchema.RangeStep);

            SetSchemaCreationRuleFromSchema(SelectedSchema.SchemaCreationRule);

            UpdateRuleVisibility();

            IsRecalculateSchemeEnabled = false;

            if (!isApplyEnabled)
            {
                IsApplyEnabled = false;
            }

            RaisePropertyChanged(nameof(SelectedSchema));
        }
    }

    /// <summary>
    /// Shows a localized Yes/No warning about changed scheme values; returns true only when the
    /// user answers Yes.
    /// </summary>
    private bool ConfirmDiscardChanges()
    {
        var dialogResult =
            MessageBox.Show(
                _multiLanManager_.GetText(MultiLangKey.MsgSchemeValuesWereChanged),
                _multiLanManager_.GetText(MultiLangKey.WarningTitle),
                MessageBoxButton.YesNo);

        return dialogResult.Equals(MessageBoxResult.Yes);
    }

    private void SetSchemaCreationRuleFromSchema(SchemaCreationRule schemaCreationRule)
    {
        _selectedSchemaCreationRule =
            SchemaCreationRuleElements.FirstOrDefault(x => x.GetRule().Equals(schemaCreationRule));

        RaisePropertyChanged(nameof(SelectedSchemaCreationRuleElement));
    }

    private void SetRangeIntervalFromSchema(double rangeInterval)
    {
        _rangeInterval = rangeInterval;

        RaisePropertyChanged(nameof(RangeInterval));
    }

    private void SetNumberOfRangesFromSchema(int numberOfRangesFromSchema)
    {
        _numberOfRanges = numberOfRangesFromSchema;

        RaisePropertyChanged(nameof(NumberOfRanges));
    }

    private void UnsubscribeValueChanged(EnvRangeSchema selectedSchema)
    {
        if (selectedSchema != null)
        {
            selectedSchema.StartValueChanged -= OnSchemaStartValueChanged;
            selectedSchema.EndValueChanged -= OnSchemaEndValueChanged;
        }
    }

    /// <summary>
    /// Recomputes only the shown end from the schema's last value and the schema's own base
    /// elevation; the internal _endValue_ is not touched.
    /// </summary>
    private void OnSchemaEndValueChanged()
    {
        _endValue = SelectedSchema.Values.LastOrDefault() - SelectedSchema.GetBaseElevation();

        RaisePropertyChanged(nameof(EndValue));
    }

    private void OnSchemaStartValueChanged()
    {
        _startValue = SelectedSchema.Values.FirstOrDefault() - SelectedSchema.GetBaseElevation();

        RaisePropertyChanged(nameof(StartValue));
    }

    private void ResubscribeValidityChanged(EnvRangeSchema newValue)
    {
        if (SelectedSchema != null) SelectedSchema.IsValidHasChanged -= OnValidityChanged;
        if (newValue != null) newValue.IsValidHasChanged += OnValidityChanged;
    }

    /// <summary>
    /// When exactly one entry in ValidList is true, e.g. [true, false, false], the schema's last
    /// checked box is disabled; any other count enables all boxes.
    /// </summary>
    private void OnValidityChanged()
    {
        if (SelectedSchema.ValidList.Count(x => x) == 1)
            SelectedSchema.DisableLastValidCheckBox();
        else
            SelectedSchema.EnableAllCheckBoxes();

        IsApplyEnabled = true;
    }

    /// <summary>
    /// Slope analysis and a missing base point both give an offset of 0, so shown and internal
    /// values are then equal.
    /// </summary>
    private double GetInternalBaseElevation()
    {
        if (SelectedAnalysTypeElement.GetAnalysType() == AnalysType.Slope) return 0.0;

        if (SelectedElevationBaseItem == null) return 0.0;

        return SelectedElevationBaseItem.GetElevation();
    }

    public IList<LegendItem> RangeElementForDisplays
    {
        get => _rangeElementForDisplays;
        set
        {
            // Assigning new rows also re-applies the base elevation to the selected schema, which
            // must not be null here.
            _rangeElementForDisplays = value;

            ApplyBaseElevation();

            RaisePropertyChanged(nameof(RangeElementForDisplays));
        }
    }

    public LegendItem SelectedRangeElementForDisplays
    {
        get => _selectedRangeElementForDisplays;
        set
        {
            _selectedRangeElementForDisplays = value;
            RaisePropertyChanged(nameof(SelectedRangeElementForDisplays));
        }
    }

    public ListCollectionView ElevationBaseItems
    {
        get => _elevationBaseItems;
        set
        {
            _elevationBaseItems = value;
            RaisePropertyChanged(nameof(ElevationBaseItems));
        }
    }

    /// <summary>
    /// Changing the base point keeps the internal bounds and only shifts the shown ones, then
    /// enables Apply.
    /// </summary>
    public ElevationPoint SelectedElevationBaseItem
    {
        get => _selectedElevationBase;
        set
        {
            _selectedElevationBase = value;

            ApplyBaseElevation();

            UpdateDisplayedValues();

            IsApplyEnabled = true;

            RaisePropertyChanged(nameof(SelectedElevationBaseItem));
        }
    }

    /// <summary>
    /// Example: internal start 105, base changed from 100 to 102, shown start goes from 5 to 3.
    /// </summary>
    private void UpdateDisplayedValues()
    {
        var internalBaseElevation = GetInternalBaseElevation();

        _startValue = _startValue_ - internalBaseElevation;

        RaisePropertyChanged(nameof(StartValue));

        _endValue = _endValue_ - internalBaseElevation;

        RaisePropertyChanged(nameof(EndValue));
    }

    private void ApplyBaseElevation()
    {
        var internalBaseElevation = GetInternalBaseElevation();

        // A missing base point is passed as an empty id with the offset from
        // GetInternalBaseElevation.
        SelectedSchema.SetBaseElevation(SelectedElevationBaseItem?.GetUniqueId() ?? string.Empty, internalBaseElevation);
    }

    public bool IsElevationBaseComboBoxAvailable
    {
        get => _isElevationBaseComboBoxAvailable;
        set
        {
            _isElevationBaseComboBoxAvailable = value;
            RaisePropertyChanged(nameof(IsElevationBaseComboBoxAvailable));
        }
    }

    public double StartValue
    {
        get => _startValue;
        set
        {
            // Differences below 1e-6 count as no change, so reformatting a value in the text box
            // does not enable Recalculate.
            if (Math.Abs(_startValue - value) < 0.000001)
                return;

            _startValue = value;

            // The internal value is the shown value plus the base offset: shown 5 with base 100
            // gives 105.
            _startValue_ = _startValue + GetInternalBaseElevation();

            // Recalculate is offered only while the internal end is strictly above the internal
            // start, e.g. end 110 and start 115 disables it.
            IsRecalculateSchemeEnabled = AreBoundsOrdered();

            RaisePropertyChanged(nameof(StartValue));
        }
    }

    private bool AreBoundsOrdered()
    {
        return _endValue_ > _startValue_;
    }

    public double EndValue
    {
        get => _endValue;
        set
        {
            if (Math.Abs(_endValue - value) < 0.000001)
                return;

            _endValue = value;
            _endValue_ = _endValue + GetInternalBaseElevation();

            IsRecalculateSchemeEnabled = AreBoundsOrdered();

            RaisePropertyChanged(nameof(EndValue));
        }
    }

    public Document Document
    {
        get => _document;
        set
        {
            _document = value;
            RaisePropertyChanged(nameof(Document));
        }
    }

    #endregion

    #region Internal units for ElevationTextBox

    /// <summary>
    ///     Defines ElevationTextBox display units type.
    ///     Also defines the user choise for units when the user selects AnalysType
    /// </summary>
    public InternalUnitType InternalUnitTypeForEnvBoxes
    {
        get => _internalUnitTypeForEnvBoxes;
        set
        {
            _internalUnitTypeForEnvBoxes = value;
            RaisePropertyChanged(nameof(InternalUnitTypeForEnvBoxes));
        }
    }

    #endregion


    #region ColorScheme Block


    public IList<ColorScheme> ColorSchemes
    {
        get => _colorSchemes;
        set
        {
            _colorSchemes = value;
            RaisePropertyChanged(nameof(ColorSchemes));
        }
    }


    /// <summary>
    /// Changing the colour scheme updates the selected schema's colour scheme id and enables Apply,
    /// unless the user declines to leave the custom scheme.
    /// </summary>
    public ColorScheme SelectedColorScheme
    {
        get => _selectedColorScheme;
        set
        {
            if (_changingMessageBox_)
                return;

            // Selecting the scheme that is already selected, by UniqueId, does nothing.
            if (_selectedColorScheme != null && _selectedColorScheme.UniqueId.Equals(value.UniqueId))
                return;

            var cacheColorScheme = _selectedColorScheme;

            // Only leaving the custom scheme for a named one asks for confirmation, because
            // hand-picked colours would be lost.
            if (_selectedColorScheme != null && _selectedColorScheme.IsCustom && !value.IsCustom)
            {
                _changingMessageBox_ = true;
                var dialogResult =
                    MessageBox.Show(
                        _multiLanManager_.GetText(MultiLangKey.TxtColorsWereChanged),
                        _multiLanManager_.GetText(MultiLangKey.WarningTitle),
                        MessageBoxButton.YesNo);
                _changingMessageBox_ = false;

                if (!dialogResult.Equals(MessageBoxResult.Yes))
                {
                    // The rejected value is stored first so the deferred restore below differs in
                    // id and moves from named to custom, which passes without another prompt.
                    _selectedColorScheme = value;

                    Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
                    {
                        SelectedColorScheme = cacheColorScheme;
                    }));

                    return;
                }
            }

            IsApplyEnabled = true;

            // The custom entry stays visible in the list only while it is the selected scheme.
            _userColorScheme_.IsVisible = value.IsCustom;

            _selectedColorScheme = value;

            SelectedSchema.SetColorScheme(_selectedColorScheme.UniqueId);

            RaisePropertyChanged(nameof(SelectedColorScheme));
        }
    }

    #endregion


    #region INumericScheme Block

    public IList<SchemaRuleItem> SchemaCreationRuleElements
    {
        get => _schemaCreationRuleElements;
        set
        {
            _schemaCreationRuleElements = value;
            RaisePropertyChanged(nameof(SchemaCreationRuleElements));
        }
    }

    public SchemaRuleItem SelectedSchemaCreationRuleElement
    {
        get => _selectedSchemaCreationRule;
        set
        {
            // The current rule item must already be set, which the SelectedSchema setter does
            // before the UI can change it.
            if (_selectedSchemaCreationRule.Equals(value))
                return;

            _selectedSchemaCreationRule = value;

            IsRecalculateSchemeEnabled = AreBoundsOrdered();

            UpdateRuleVisibility();

            RaisePropertyChanged(nameof(SelectedSchemaCreationRuleElement));
        }
    }

    /// <summary>
    /// Exactly one of the two inputs is visible; Hidden rather than Collapsed keeps the layout
    /// space for the hidden one.
    /// </summary>
    private void UpdateRuleVisibility()
    {
        NumberOfRangesVisibility = SelectedSchemaCreationRuleElement.GetRule().Equals(SchemaCreationRule.NumberOfRanges)
            ? Visibility.Visible
            : Visibility.Hidden;

        RangeIntervalVisibility = SelectedSchemaCreationRuleElement.GetRule().Equals(SchemaCreationRule.NumberOfRanges)
            ? Visibility.Hidden
            : Visibility.Visible;
    }

    public Visibility NumberOfRangesVisibility
    {
        get => _numberOfRangesVisibility;
        set
        {
            _numberOfRangesVisibility = value;
            RaisePropertyChanged(nameof(NumberOfRangesVisibility));
        }
    }

    public Visibility RangeIntervalVisibility
    {
        get => _rangeIntervalVisibility;
        set
        {
            _rangeIntervalVisibility = value;
            RaisePropertyChanged(nameof(RangeIntervalVisibility));
        }
    }

    public bool IsDeleteButtonEnabled
    {
        get => _isDeleteButtonEnabled;
        set
        {
            _isDeleteButtonEnabled = value;
            RaisePropertyChanged(nameof(IsDeleteButtonEnabled));
        }
    }


    /// <summary>
    /// Count as shown to the user, 2 less than the schema's range count; a change enables
    /// Recalculate when the bounds are ordered.
    /// </summary>
    public int NumberOfRanges
    {
        get => _numberOfRanges;
        set
        {
            if (_numberOfRanges == value)
                return;

            _numberOfRanges = value;

            IsRecalculateSchemeEnabled = AreBoundsOrdered();

            RaisePropertyChanged(nameof(NumberOfRanges));
        }
    }

    #endregion

    #region Dialog Result Properties

    /// <summary>
    /// Read by the caller after the window closes; no change notification is raised.
    /// </summary>
    public bool IsClosedByOk
    {
        get => _isClosedByOk;
        set => _isClosedByOk = value;
    }

    #endregion

    public double RangeInterval
    {
        get => _rangeInterval;
        set
        {
            // Changes below 1e-5 are treated as no change.
            if (Math.Abs(_rangeInterval - value) < 0.00001)
                return;

            _rangeInterval = value;

            IsRecalculateSchemeEnabled = AreBoundsOrdered();

            RaisePropertyChanged(nameof(RangeInterval));
        }
    }

    /// <summary>
    ///     Set scheme from client for display
    /// </summary>
    /// <param name="schemeName"></param>
    public void SelectSchemeByName(string schemeName)
    {
        SelectedSchema = CurrentSchemas.FirstOrDefault(x => x.Name.Equals(schemeName));
    }

    /// <summary>
    /// Returns the cache list itself, so callers see later additions to the same list object.
    /// </summary>
    public IList<EnvRangeSchema> GetAllSchemas()
    {
        return _schemeCache;
    }

    /// <summary>
    /// Removes the schema with that Guid from the cache and the current list; the CurrentSchemas
    /// setter already reselects the first remaining schema of the selected type.
    /// </summary>
    public void RemoveSchemeByGuid(string selectedSchemeGuid)
    {
        _schemeCache = _schemeCache.Where(x => !x.Guid.Equals(selectedSchemeGuid)).ToList();

        CurrentSchemas = CurrentSchemas.Where(x => !x.Guid.Equals(selectedSchemeGuid)).ToList();

        if (SelectedSchema.Guid.Equals(selectedSchemeGuid))
            SelectedSchema = CurrentSchemas.FirstOrDefault();

        IsApplyEnabled = true;
    }

    public bool IsRecalculateSchemeEnabled
    {
        get => _isRecalculateSchemeEnabled;
        set
        {
            _isRecalculateSchemeEnabled = value;
            RaisePropertyChanged(nameof(IsRecalculateSchemeEnabled));
        }
    }

    public bool IsApplyEnabled
    {
        get => _isApplyEnabled;
        set
        {
            _isApplyEnabled = value;
            RaisePropertyChanged(nameof(IsApplyEnabled));
        }
    }

    /// <summary>
    /// Same test as IsSchemaOfSelectedAnalysType: the schema's AnalysType equals the selected
    /// analysis type.
    /// </summary>
    private bool MatchesSelectedAnalysType(EnvRangeSchema arg)
    {
        return arg.AnalysType.Equals(SelectedAnalysTypeElement.GetAnalysType());
    }

    private bool IsSchemaOfSelectedAnalysType(EnvRangeSchema arg)
    {
        return arg.AnalysType.Equals(SelectedAnalysTypeElement.GetAnalysType());
    }

    /// <summary>
    /// Matches a base point to the selected schema by comparing its unique id with the schema's
    /// stored ElevationBaseElementGuid.
    /// </summary>
    private bool MatchesSchemaElevationBase(ElevationPoint arg)
    {
        return arg.GetUniqueId().Equals(SelectedSchema.ElevationBaseElementGuid);
    }

    /// <summary>
    /// Matches a colour scheme to the selected schema by UniqueId.
    /// </summary>
    private bool MatchesSchemaColorScheme(ColorScheme arg)
    {
        return arg.UniqueId.Equals(SelectedSchema.ColorSchemeUniqueId);
    }
}
