/*
 * View model for the analysis-range window. It holds the analysis type, the range schemas for that
 * type, and the selected schema's start, end, range count, interval, creation rule and colour
 * scheme, and it raises PropertyChanged with names read from StringResources. Choosing a type
 * filters _allSchemes into CurrentSchemas, whose setter picks a schema, and the SelectedSchema
 * setter then loads every dependent value from it, so one selection cascades through several
 * setters. Edits to start, end, range count, interval or rule set IsRecalculateSchemeEnabled from
 * CanRecalculateScheme(). While that flag is true, a type or schema change first asks
 * ConfirmDiscardChanges, and a refusal restores the old selection through a call queued on the
 * dispatcher together with _isSelectionReverting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.Entities.PressKeyNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.Model.Data;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.Misc;

/// <summary>
///     Класс модели вида для окна анализа
/// </summary>
internal sealed partial class EnvironmentRangeViewModel : INotifyPropertyChanged
{
    /// <summary>
    ///     Типы анализа
    /// </summary>
    private IList<AnalysisTypeInfo> _analysType;

    /// <summary>
    /// The selected analysis type. It is briefly null while a refused change waits for its queued
    /// revert.
    /// </summary>
    private AnalysisTypeInfo _analysTypeElement;

    private readonly UIApplication _app;

    /// <summary>
    ///     Доступность комбобокса выбора типа анализа
    /// </summary>
    private bool _availableAnalysTypeSelection;

    /// <summary>
    ///     Конечное значение
    /// </summary>
    private double _end;

    /// <summary>
    ///     Новое конечное значение
    /// </summary>
    private double _endNew;

    /// <summary>
    ///     Документ
    /// </summary>
    private Autodesk.Revit.DB.Document _fDoc;

    /// <summary>
    /// True only while the custom-colours warning dialog in SelectedColorScheme is open.
    /// </summary>
    private bool _isColorSchemeChangedByUser;

    /// <summary>
    /// Флаг валидации окна выбора схемы
    /// </summary>
    private bool _isRecalculateSchemeEnabled;

    /// <summary>
    ///     Флаг доступности кнопки Удалить
    /// </summary>
    private bool _isDeleteAvailable;

    /// <summary>
    ///     Флаг доступности комбобокса отметок 0 базы
    /// </summary>
    private bool _isElevationCbxAvailable;

    /// <summary>
    ///     Элементы списка отметок 0 базы
    /// </summary>
    private System.Windows.Data.ListCollectionView _itemsCollection;

    private readonly IColorPaletteProvider _colorPaletteProvider;

    /// <summary>
    ///     Количество диапазонов
    /// </summary>
    private int _numberOfRanges;

    private InternalUnitType _internalUnitType;

    /// <summary>
    ///     Интервал
    /// </summary>
    private double _rangeInterval;

    private readonly IPressKey _pressKey;

    private readonly IItemReceiver _itemReceiver;

    /// <summary>
    ///     Правило создания схемы
    /// </summary>
    private IList<SchemaRuleWrapper> _schemaRules;

    private SchemaRuleWrapper _schemaRulesElement;

    /// <summary>
    ///     Схемы цветов
    /// </summary>
    private IList<ColorScheme> _colorSchemes;

    private ColorScheme _selectedColorScheme;

    /// <summary>
    /// Found once in the constructor by a name read from resources. Its IsVisible is on only while
    /// a custom colour scheme is selected.
    /// </summary>
    private readonly ColorScheme _defaultColorScheme;

    /// <summary>
    ///     Значения, извлеченные из схемы выбранного элемента схем диапазонов
    /// </summary>
    private IList<RangeLabelViewModel> _elementsFromSchema;

    private RangeLabelViewModel _selectedRangeElement;

    private AnalysisLevelInfo _selectedElevationBaseItem;

    /// <summary>
    ///     Видимость полей задания количества диапазонов и интервала
    /// </summary>
    private System.Windows.Visibility _visibilityNumberOfRanges;

    private System.Windows.Visibility _visibilityRangeInterval;

    /// <summary>
    ///     Начальное значение
    /// </summary>
    private double _start;

    /// <summary>
    ///     Новое начальное значение
    /// </summary>
    private double _startNew;

    private readonly IMultilangTranslator _translationManager;

    /// <summary>
    ///     Множество схем диапазонов
    /// </summary>
    private IList<EnvRangeSchema> _allSchemes;

    /// <summary>
    /// The subset of _allSchemes that matches the selected analysis type, rebuilt on every accepted
    /// type change.
    /// </summary>
    private IList<EnvRangeSchema> _currentSchemas;

    private EnvRangeSchema _selectedSchema;
    /// <summary>
    /// Shared by both selection setters. A queued revert sets it just before reassigning the old
    /// value, and the next set consumes and clears it, which skips confirmation and reloading.
    /// </summary>
    private bool _isSelectionReverting;
    private bool _isApplyEnabled;

    public event PropertyChangedEventHandler PropertyChanged;

    public EnvironmentRangeViewModel(UIApplication app, AnalysType analysType, bool isAnalysTypeSelectable, IList<EnvRangeSchema> schema)
    {
        _isSelectionReverting = false;
        _app = app;
        _isColorSchemeChangedByUser = false;
        _translationManager = IoCContainer.ResolveMain<IMultilangTranslator>();
        _pressKey = IoCContainer
            .ResolveMain<IPressKey>();
        _itemReceiver = IoCContainer.ResolveMain<IItemReceiver>();
        IsClosedByOk = false;
        SchemaCreationRuleElements = CreateSchemaRuleElements();
        _colorPaletteProvider = IoCContainer.ResolveMain<IColorPaletteProvider>();
        Document = app.ActiveUIDocument.Document;
        // _allSchemes, ElevationBaseItems and the colour schemes must exist before
        // SelectedAnalysTypeElement is set below. That setter filters _allSchemes, and the schema
        // load it triggers reads the elevation items and colour schemes.
        _allSchemes = schema;
        ElevationBaseItems = CreateElevationBaseItems();
        ColorSchemes = _colorPaletteProvider.GetColorSchemes();
        _defaultColorScheme = ColorSchemes.FirstOrDefault(x => x.Name.Equals(StringResources.Get(-203472279)));
        AnalysTypeElements = CreateAnalysTypeElements();
        // Setting this runs the whole chain during construction: type, then schema list, then
        // schema load.
        SelectedAnalysTypeElement =
            AnalysTypeElements.FirstOrDefault(x => x.GetAnalysType().Equals(analysType));
        IsAnalysTypeComboBoxAvailable = isAnalysTypeSelectable;
        // Both flags are reset after that chain, so the window opens with Recalculate and Apply
        // off whatever the load set.
        IsRecalculateSchemeEnabled = false;
        IsApplyEnabled = false;
    }

    /// <summary>
    ///     Флаг закрытия окна по кнопке ОК
    /// </summary>
    public bool IsClosedByOk { get; set; }

    #region Commands

    /// <summary>
    ///     Команда вызываемая кнопкой Отменить
    /// </summary>
    public RelayCommand<IExecutable> CancelCommand
    {
        // Every read of this property creates a new command object, and so do the other command
        // properties.
        get
        {
            return new RelayCommand<IExecutable>(OnCancel);
        }
    }

    /// <summary>
    ///     Команда закрытия окна по кнопке ОК
    /// </summary>
    public RelayCommand<IExecutable> OkCommand
    {
        get
        {
            return new RelayCommand<IExecutable>(OnOk);
        }
    }

    /// <summary>
    ///     Команда применения схемы
    /// </summary>
    public RelayCommand<IExecutable> ApplyCommand
    {
        get
        {
            return new RelayCommand<IExecutable>(OnApply);
        }
    }

    /// <summary>
    ///     Команда вызываемая кнопкой переименовать
    /// </summary>
    public RelayCommand RenameCommand
    {
        get { return new RelayCommand(OnRename, null); }
    }

    /// <summary>
    ///     Команда вызываемая кнопкой дублировать
    /// </summary>
    public RelayCommand DuplicateCommand
    {
        get { return new RelayCommand(OnDuplicate, null); }
    }

    /// <summary>
    ///     Команда вызываемая кнопкой удалить
    /// </summary>
    public RelayCommand DeleteCommand
    {
        get { return new RelayCommand(OnCancel, null); }
    }

    /// <summary>
    ///     Команда вызываемая щелчком мыши по квадратику цвета в окне свойств
    /// </summary>
    public RelayCommand ShowColorPickerCommand
    {
        get
        {
            return new RelayCommand(OnOk, null);
        }
    }

    public EnvironmentTextBox.RelayCommandWithSender CheckStartValueAction
    {
        get { return new EnvironmentTextBox.RelayCommandWithSender(OnOk); }
    }

    public EnvironmentTextBox.RelayCommandWithSender CheckEndValueAction
    {
        get { return new EnvironmentTextBox.RelayCommandWithSender(OnApply); }
    }

    public RelayCommand RecalculateCommand
    {
        get { return new RelayCommand(OnApply, null); }
    }

    public EnvironmentTextBox.RelayCommandWithResult CheckNumberOfRangesCommand
    {
        get { return new EnvironmentTextBox.RelayCommandWithResult(OnApply); }
    }

    #endregion

    /// <summary>
    ///     Список типов анализа
    /// </summary>
    #region analysType

    public IList<AnalysisTypeInfo> AnalysTypeElements
    {
        get => _analysType;
        set { _analysType = value; RaisePropertyChanged(StringResources.Get(-203464153)); }
    }

    public AnalysisTypeInfo SelectedAnalysTypeElement
    {
        get => _analysTypeElement;
        set
        {
            // Reached from the queued revert. It stores the restored value, clears the flag and
            // notifies, without asking again or rebuilding the schema list.
            if (_isSelectionReverting)
            {
                _analysTypeElement = value;
                _isSelectionReverting = false;
                RaisePropertyChanged(StringResources.Get(-203464114));
                return;
            }

            // Pending edits are checked before being discarded. On refusal the old type is
            // captured and the field is left null. A call queued on the current dispatcher then
            // sets the old type back after this setter returns.
            if (IsRecalculateSchemeEnabled)
            {
                bool f = ConfirmDiscardChanges();
                AnalysisTypeInfo x = _analysTypeElement;
                if (!f)
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
                    {
                        _isSelectionReverting = true;
                        SelectedAnalysTypeElement = x;
                    }));

                    _analysTypeElement = null;
                    return;
                }
            }

            _analysTypeElement = value;
            // Cleared before CurrentSchemas is assigned, so the SelectedSchema setter reached from
            // it does not prompt a second time.
            IsRecalculateSchemeEnabled = false;
            // The elevation-base combo box is usable only for AnalysType.Elevation.
            IsElevationBaseComboBoxAvailable = SelectedAnalysTypeElement.GetAnalysType()
                .Equals(AnalysType.Elevation);
            InternalUnitTypeForEnvBoxes = SelectedAnalysTypeElement
                .GetInternalUnitType();
            // Assigning CurrentSchemas picks a schema and loads it through the SelectedSchema
            // setter.
            CurrentSchemas = _allSchemes
                .Where(x => IsSchemaOfSelectedType(x)).ToList();
            RaisePropertyChanged(StringResources.Get(-203464114));
        }
    }

    /// <summary>
    ///     Доступность комбобокса выбора типа анализа
    /// </summary>
    public bool IsAnalysTypeComboBoxAvailable
    {
        get => _availableAnalysTypeSelection;
        set
        {
            _availableAnalysTypeSelection = value;
            RaisePropertyChanged(StringResources.Get(-203464082));
        }
    }

    #endregion

    /// <summary>
    ///     Множество схем диапазонов
    /// </summary>
    #region AvailablSchemesASequenceOf

    public IList<EnvRangeSchema> CurrentSchemas
    {
        get => _currentSchemas;
        set
        {
            _currentSchemas = value;
            // Takes the first schema for which IsSelectedSchema holds. When none does, the value
            // is null and SelectedSchema takes its null branch.
            SelectedSchema = CurrentSchemas.FirstOrDefault(x => IsSelectedSchema(x));
            // Delete stays disabled unless at least two schemas are listed.
            IsDeleteButtonEnabled = CurrentSchemas.Count > 1;
            RaisePropertyChanged(StringResources.Get(-203464062));
        }
    }

    /// <summary>
    ///     Выбранный элемент схемы
    /// </summary>
    public EnvRangeSchema SelectedSchema
    {
        get => _selectedSchema;
        set
        {
            // Records the Apply state before this load. The elevation-base and colour-scheme
            // setters reached below set IsApplyEnabled to true, so it is reset to false at the end
            // if it was false here.
            bool _ = IsApplyEnabled;
            // Revert path, the same as in SelectedAnalysTypeElement: store the value, clear the
            // flag and notify, with no reload.
            if (_isSelectionReverting)
            {
                _selectedSchema = value;
                _isSelectionReverting = false;
                RaisePropertyChanged(StringResources.Get(-203464011));
                return;
            }

            // Same confirmation and queued revert as for the analysis type, here restoring the
            // previously selected schema.
            if (IsRecalculateSchemeEnabled)
            {
                bool f = ConfirmDiscardChanges();
                EnvRangeSchema x = _selectedSchema;
                if (!f)
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
                    {
                        _isSelectionReverting = true;
                        SelectedSchema = x;
                    }));

                    _selectedSchema = null;
                    return;
                }
            }

            // Receives the outgoing schema, before the field is replaced.
            OnApply(_selectedSchema);
            // A null schema only clears the selection. Nothing is loaded, and the Apply and
            // Recalculate flags keep their values.
            if (value == null)
            {
                _selectedSchema = null;
                RaisePropertyChanged(StringResources.Get(-203464011));
                return;
            }

            OnOk(value);
            _selectedSchema = value;
            SelectedElevationBaseItem = ElevationBaseItems.Cast<AnalysisLevelInfo>()
                .FirstOrDefault(x => OnApply(x));
            RangeElementForDisplays = SelectedSchema.CreateShapes(Document);
            OnDuplicate();
            // Values are kept in schema terms and shown shifted by ComputeRangeOffset(). With
            // Values starting at 12.0 and an offset of 10.0, StartValue shows 2.0, and the end
            // value is derived the same way from the last value.
            double offset = ComputeRangeOffset();
            _startNew = SelectedSchema.Values.FirstOrDefault();
            // The fields are written and notified directly, which bypasses the StartValue and
            // EndValue setters, their tolerance check and their recalculation flag.
            _start = _startNew - offset;
            RaisePropertyChanged(StringResources.Get(-203471378));
            _selectedSchema.StartValueChanged += OnCancel;
            _endNew = SelectedSchema.Values.LastOrDefault();
            _end = _endNew - offset;
            RaisePropertyChanged(StringResources.Get(-203470307));
            _selectedSchema.EndValueChanged += OnOk;
            // When no colour scheme matches, an empty string is passed to OnOk and the default
            // scheme is hidden.
            ColorScheme colorScheme = ColorSchemes.FirstOrDefault(x => OnApply(x));
            OnOk(colorScheme?.UniqueId ?? string.Empty);
            _defaultColorScheme.IsVisible = colorScheme?.IsCustom ?? false;
            OnApply(SelectedSchema.NumberOfRanges - 2);
            ApplyRangeStep(SelectedSchema.RangeStep);
            OnApply(SelectedSchema.SchemaCreationRule);
            UpdateSchemeFromRule();
            // Loading a schema is not a user edit, so Recalculate is turned off again after the
            // rule update.
            IsRecalculateSchemeEnabled = false;
            if (!_)
            {
                IsApplyEnabled = false;
            }
            RaisePropertyChanged(StringResources.Get(-203464011));
        }
    }

    #endregion

    #region elementsFromSchema

    /// <summary>
    ///     Значения, извлеченные из схемы выбранного свойств схем диапазонов
    /// </summary>
    public IList<RangeLabelViewModel> RangeElementForDisplays
    {
        get => _elementsFromSchema;
        // Setting the list calls RefreshRangeDisplays before notifying.
        set { _elementsFromSchema = value; RefreshRangeDisplays(); RaisePropertyChanged(StringResources.Get(-203466375)); }
    }


    /// <summary>
    ///     Выбранный элемент схемы свойств схем диапазонов
    /// </summary>
    public RangeLabelViewModel SelectedRangeElementForDisplays
    {
        get => _selectedRangeElement;
        set { _selectedRangeElement = value; RaisePropertyChanged(StringResources.Get(-203463921)); }
    }

    #endregion

    #region ElevationBaseItemsCollection

    /// <summary>
    ///     Коллекция доступных отметок 0 базы
    /// </summary>
    public System.Windows.Data.ListCollectionView ElevationBaseItems
    {
        get => _itemsCollection;
        set
        {
            _itemsCollection = value;
            RaisePropertyChanged(StringResources.Get(-203463903));
        }
    }

    #endregion

    #region selectedElevationBaseItem

    public AnalysisLevelInfo SelectedElevationBaseItem
    {
        get => _selectedElevationBaseItem;
        set
        {
            // Every set, including the one made during a schema load, refreshes the range
            // displays, calls OnRename and enables Apply.
            _selectedElevationBaseItem = value;
            RefreshRangeDisplays();
            OnRename();
            IsApplyEnabled = true;
            RaisePropertyChanged(StringResources.Get(-203463864));
        }
    }

    /// <summary>
    ///     Доступность комбобокса отметок 0 базы
    /// </summary>
    public bool IsElevationBaseComboBoxAvailable
    {
        get => _isElevationCbxAvailable;
        set
        {
            _isElevationCbxAvailable = value;
            RaisePropertyChanged(StringResources.Get(-203463832));
        }
    }

    #endregion

    #region startValue

    public double StartValue
    {
        get => _start;
        set
        {
            // Changes smaller than 1e-06 are ignored, with no notification and no recalculation
            // check.
            if (Math.Abs(_start - value) < 1e-06)
            {
                return;
            }

            _start = value;
            // Converts the shown value back to schema terms. With an offset of 3.5, entering 1.0
            // stores 4.5 in _startNew.
            _startNew = _start + ComputeRangeOffset();
            // Re-evaluated after each real change. EndValue, NumberOfRanges, RangeInterval and the
            // creation rule do the same.
            IsRecalculateSchemeEnabled = CanRecalculateScheme();

            RaisePropertyChanged(StringResources.Get(-203471378));
        }
    }

    #endregion

    #region endValue

    public double EndValue
    {
        get => _end;
        set
        {
            if (Math.Abs(_end - value) < 1e-06)
            {
                return;
            }

            _end = value;
            // Same shift as StartValue, applied to the end value.
            _endNew = _end + ComputeRangeOffset();
            IsRecalculateSchemeEnabled = CanRecalculateScheme();

            RaisePropertyChanged(StringResources.Get(-203470307));
        }
    }

    #endregion

    #region document

    public Autodesk.Revit.DB.Document Document
    {
        get => _fDoc;
        set { _fDoc = value; RaisePropertyChanged(StringResources.Get(-203466671)); }
    }

    #endregion

    #region internalunittypes

    public InternalUnitType InternalUnitTypeForEnvBoxes
    {
        get { return _internalUnitType; }
        set
        {
            _internalUnitType = value;
            RaisePropertyChanged(StringResources.Get(-203466616));
        }
    }

    #endregion

    #region colors

    public IList<ColorScheme> ColorSchemes
    {
        get => _colorSchemes;
        set { _colorSchemes = value; RaisePropertyChanged(StringResources.Get(-203463807)); }
    }

    public ColorScheme SelectedColorScheme
    {
        get => _selectedColorScheme;
        set
        {
            // Ignores any set that arrives while the warning dialog below is open.
            if (_isColorSchemeChangedByUser)
            {
                return;
            }

            // Assumes the new scheme is non-null; selecting the same scheme again does nothing.
            if (_selectedColorScheme != null && _selectedColorScheme.UniqueId.Equals(value.UniqueId))
            {
                return;
            }

            ColorScheme previous = _selectedColorScheme;
            // Confirmation is asked only when leaving a custom scheme for a non-custom one. Every
            // other switch goes straight through.
            if (_selectedColorScheme != null && _selectedColorScheme.IsCustom && !value.IsCustom)
            {
                _isColorSchemeChangedByUser = true;
                var dialogResult = System.Windows.MessageBox.Show(_translationManager.
                    Translate(
                        MultiLangKey.TxtColorsWereChanged),
                    _translationManager.Translate(
                        MultiLangKey.WarningTitle),
                    System.Windows.MessageBoxButton.YesNo).Equals(System.Windows.MessageBoxResult.Yes);
                _isColorSchemeChangedByUser = false;
                // On No, the field briefly holds the new value. A call queued on the dispatcher
                // then restores the previous scheme and notifies, so the control shows it again.
                if (!dialogResult)
                {
                    _selectedColorScheme = value;
                    Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
                    {
                        _selectedColorScheme = previous;
                        RaisePropertyChanged(StringResources.Get(-203464135));
                    }));

                    return;
                }
            }

            // On acceptance, Apply is enabled, the default scheme's visibility follows whether the
            // new scheme is custom, and the selected schema records the new scheme's UniqueId.
            IsApplyEnabled = true;

            _defaultColorScheme.IsVisible = value.IsCustom;
            _selectedColorScheme = value;
            SelectedSchema.SetColorScheme(_selectedColorScheme.UniqueId);
            RaisePropertyChanged(StringResources.Get(-203464135));
        }
    }

    #endregion

    #region schemarules

    public IList<SchemaRuleWrapper> SchemaCreationRuleElements
    {
        get => _schemaRules;
        set { _schemaRules = value; RaisePropertyChanged(StringResources.Get(-203463754)); }
    }

    public SchemaRuleWrapper SelectedSchemaCreationRuleElement
    {
        get => _schemaRulesElement;
        set
        {
            // Selecting the same rule again does nothing. Otherwise the recalculation flag is
            // re-evaluated and UpdateSchemeFromRule runs before the notification.
            if (_schemaRulesElement.Equals(value))
            {
                return;
            }

            _schemaRulesElement = value;
            IsRecalculateSchemeEnabled = CanRecalculateScheme();

            UpdateSchemeFromRule();
            RaisePropertyChanged(StringResources.Get(-203463976));
        }
    }

    #endregion

    #region visibilities

    public System.Windows.Visibility NumberOfRangesVisibility
    {
        get => _visibilityNumberOfRanges;
        set
        {
            _visibilityNumberOfRanges = value;
            RaisePropertyChanged(StringResources.Get(-203463723));
        }
    }

    public System.Windows.Visibility RangeIntervalVisibility
    {
        get => _visibilityRangeInterval;
        set
        {
            _visibilityRangeInterval = value;
            RaisePropertyChanged(StringResources.Get(-203463690));
        }
    }

    #endregion

    #region IsDeleteAvailable

    public bool IsDeleteButtonEnabled
    {
        get => _isDeleteAvailable;
        set
        {
            _isDeleteAvailable = value;
            RaisePropertyChanged(StringResources.Get(-203464688));
        }
    }

    #endregion

    #region numberOfranges

    public int NumberOfRanges
    {
        get => _numberOfRanges;
        set
        {
            // Compared exactly, as an integer.
            if (_numberOfRanges == value)
            {
                return;
            }

            _numberOfRanges = value;
            IsRecalculateSchemeEnabled = CanRecalculateScheme();

            RaisePropertyChanged(StringResources.Get(-203463964));
        }
    }

    #endregion

    #region increment

    public double RangeInterval
    {
        get => _rangeInterval;
        set
        {
            // Interval changes below 1e-05 are ignored, a coarser tolerance than the 1e-06 used
            // for start and end.
            if (Math.Abs(_rangeInterval - value) < 1e-005)
            {
                return;
            }

            _rangeInterval = value;

            IsRecalculateSchemeEnabled = CanRecalculateScheme();

            RaisePropertyChanged(StringResources.Get(-203463952));
        }
    }

    #endregion

    #region IsRecalculateSchemeEnabled

    /// <summary>
    /// Works as the pending-edits flag: while it is true, changing the analysis type or schema asks
    /// ConfirmDiscardChanges first.
    /// </summary>
    public bool IsRecalculateSchemeEnabled
    {
        get => _isRecalculateSchemeEnabled;
        set { _isRecalculateSchemeEnabled = value; RaisePropertyChanged(StringResources.Get(-203464644)); }
    }

    #endregion

    #region IsApplyEnabled

    public bool IsApplyEnabled
    {
        get => _isApplyEnabled;
        set { _isApplyEnabled = value; RaisePropertyChanged(StringResources.Get(-203464621)); }
    }
    #endregion
}
