/*
 * Backs the analysis window: it holds the analysis type, the raw minimum and maximum, the range
 * schemas and the selected one, and exposes bindable labels and values that raise PropertyChanged.
 * Selecting a schema recomputes the legend items in range, whether OK/Apply is enabled, the
 * displayed bounds relative to the schema's base elevation, and the base description. Each command
 * registers a next AnalysisPhase with the filter registry and sends Escape through the key
 * presser. The finishing commands also set _isNeedCloseAnal and run the window's refresh command,
 * and Close reads that flag to decide whether it must register Completed itself.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.Entities.PressKeyNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.Misc;

// ReSharper disable once InconsistentNaming
internal sealed class AnalysisWindowViewModel : INotifyPropertyChanged
{
    private readonly IMultilangProvider _multilangProvider;
    private readonly UIApplication _uiApplication;
    private readonly AnalysType _analysType;
    private readonly IFilterRegistry _filterRegistry;
    private readonly IPressKey _pressKey;
    /// <summary>
    /// Set by the Finish, Edit and Cancel commands or by SetIsFinished; when true, Close leaves the
    /// phase those commands already registered in place.
    /// </summary>
    private bool _isNeedCloseAnal;
    /// <summary>
    /// Set whenever Close runs; read back through GetIsClosing and reset through SetIsClosing.
    /// </summary>
    private bool _isNeedSaveAfterClosing;
    private Document _document;
    private string _windowTitle;
    private string _maxValueLabel;
    private string _minValueLabel;
    private InternalUnitType _internalUnitTypeForEnvBoxes;
    private double _maxValueForDisplay;
    private double _minValueForDisplay;
    private Visibility _elevationBaseVisibility;
    /// <summary>
    /// Raw bounds handed to the schema; the ForDisplay values are these minus the selected schema's
    /// base elevation.
    /// </summary>
    private double _maxValue;
    private double _minValue;
    private IList<EnvRangeSchema> _rangeSchemas;
    private EnvRangeSchema _selectedRangeSchema;
    private bool _isOkApplyEnabled;
    private IList<LegendItem> _rangeElementForDisplays;
    private string _elevationBaseDescription;

    public AnalysisWindowViewModel(UIApplication uiApplication, AnalysType analysType,
        IList<EnvRangeSchema> rangeSchemas, double minValueForDisplay, double maxValueForDisplay,
        string initialSchemaName)
    {
        // The raw bounds, Document and _multilangProvider must be set before the properties below,
        // because the title and label getters and the SelectedRangeSchema setter read them.
        _minValue = minValueForDisplay;
        _maxValue = maxValueForDisplay;
        _filterRegistry = IoCContainer.ResolveMain<IFilterRegistry>();
        _pressKey = IoCContainer.ResolveMain<IPressKey>();
        _uiApplication = uiApplication;
        _analysType = analysType;
        _isNeedCloseAnal = false;
        Document = uiApplication.ActiveUIDocument.Document;
        InternalUnitTypeForEnvBoxes = GetInternalUnitTypeForEnvBoxes(analysType);
        _multilangProvider = IoCContainer.ResolveMain<IMultilangProvider>();
        WindowTitle = GetWindowTitle(analysType);
        MaxValueLabel = GetMaxValueLabel(analysType);
        MinValueLabel = GetMinValueLabel(analysType);
        ElevationBaseVisibility = GetElevationBaseVisibility(analysType);
        RangeSchemas = rangeSchemas;

        // ReSharper disable once ArrangeMethodOrOperatorBody
        SelectedRangeSchema =
            RangeSchemas.FirstOrDefault(x => x.Guid == initialSchemaName) ??
            RangeSchemas.FirstOrDefault();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Each access builds a new command instance; the parameter is the window's refresh command.
    /// </summary>
    public RelayCommand<IRefreshCommand> CancelCommand => new RelayCommand<IRefreshCommand>(Cancel);


    public RelayCommand<IRefreshCommand> EditSchemeCommand => new RelayCommand<IRefreshCommand>(OpenEditWin);
    public RelayCommand ApplyCommand => new RelayCommand(ApplyHandler, null);

    public RelayCommand<IRefreshCommand> FinishCommand => new RelayCommand<IRefreshCommand>(Ok);

    /// <summary>
    /// Finishes the analysis: the flag stops Close from registering anything more, ApplyColors is
    /// queued, Escape is sent, then the window's refresh command runs.
    /// </summary>
    private void Ok(IRefreshCommand window)
    {
        _isNeedCloseAnal = true;
        _filterRegistry.Register(AnalysisPhase.ApplyColors);
        _pressKey.Esc();
        window.Execute();
    }

    /// <summary>
    /// Applies colours without setting the close flag, so a later Close still registers Completed.
    /// </summary>
    private void ApplyHandler(object parameter)
    {
        _filterRegistry.Register(AnalysisPhase.ApplyColors);
        _pressKey.Esc();
    }


    /// <summary>
    /// Like Ok, but queues a return to the OpenAnalysisWindow phase instead of applying colours.
    /// </summary>
    private void OpenEditWin(IRefreshCommand window)
    {
        _isNeedCloseAnal = true;
        _filterRegistry.Register(AnalysisPhase.OpenAnalysisWindow);
        _pressKey.Esc();
        window.Execute();
    }

    /// <summary>
    /// Ends the analysis as Completed; window may be null, in which case only the flag, the phase
    /// and the Escape take effect.
    /// </summary>
    private void Cancel(IRefreshCommand window)
    {
        _isNeedCloseAnal = true;
        _filterRegistry.Register(AnalysisPhase.Completed);
        _pressKey.Esc();
        if (window != null)
        {
            window.Execute();
        }
    }

    /// <summary>
    /// Stores the raw minimum and shows it relative to the schema's base elevation; for example, a
    /// raw 12.5 with base elevation 10 displays as 2.5.
    /// </summary>
    private void AfterCloseAnalysisHandler(double value)
    {
        _minValue = value;
        MinValueForDisplay = _minValue - SelectedRangeSchema.GetBaseElevation();
    }

    /// <summary>
    /// Counterpart for the maximum; the SelectedRangeSchema setter reruns both so the shown bounds
    /// follow the new schema's base.
    /// </summary>
    private void OnCloseAnalysisHandler(double value)
    {
        _maxValue = value;
        MaxValueForDisplay = _maxValue - SelectedRangeSchema.GetBaseElevation();
    }


    /// <summary>
    /// Only elevation analysis shows the base-elevation controls; slope and any other type collapse
    /// them.
    /// </summary>
    private Visibility GetElevationBaseVisibility(AnalysType analysType)
    {
        if (analysType.Equals(AnalysType.Elevation))
        {
            return Visibility.Visible;
        }

        return Visibility.Collapsed;
    }

    /// <summary>
    /// Slope boxes use the Slope unit type; every other analysis type gets the enum's default
    /// value.
    /// </summary>
    private InternalUnitType GetInternalUnitTypeForEnvBoxes(AnalysType analysType)
    {
        if (analysType.Equals(AnalysType.Slope))
        {
            return InternalUnitType.Slope;
        }

        return default;
    }


    public Document Document
    {
        get => _document;
        set
        {
            _document = value;
            OnPropertyChanged(nameof(Document));
        }
    }

    private string GetMinValueLabel(AnalysType analysType)
    {
        if (analysType.Equals(AnalysType.Slope))
        {
            return _multilangProvider.GetText(MultiLangKey.LbMinValueSlope);
        }

        return _multilangProvider.GetText(MultiLangKey.LbMinValueElevation);
    }

    private string GetMaxValueLabel(AnalysType analysType)
    {
        if (analysType.Equals(AnalysType.Slope))
        {
            return _multilangProvider.GetText(MultiLangKey.LbMaxValueSlope);
        }

        return _multilangProvider.GetText(MultiLangKey.LbMaxValueElevation);
    }

    private string GetWindowTitle(AnalysType analysType)
    {
        if (analysType.Equals(AnalysType.Slope))
        {
            return _multilangProvider.GetText(MultiLangKey.CaptionSlopeAnalysis);
        }

        return _multilangProvider.GetText(MultiLangKey.CaptionElevationAnalysis);
    }


    public string WindowTitle
    {
        get => _windowTitle;
        set
        {
            _windowTitle = value;
            OnPropertyChanged(nameof(WindowTitle));
        }
    }

    public string MaxValueLabel
    {
        get => _maxValueLabel;
        set
        {
            _maxValueLabel = value;
            OnPropertyChanged(nameof(MaxValueLabel));
        }
    }

    public string MinValueLabel
    {
        get => _minValueLabel;
        set
        {
            _minValueLabel = value;
            OnPropertyChanged(nameof(MinValueLabel));
        }
    }

    public InternalUnitType InternalUnitTypeForEnvBoxes
    {
        get => _internalUnitTypeForEnvBoxes;
        set
        {
            _internalUnitTypeForEnvBoxes = value;
            OnPropertyChanged(nameof(InternalUnitTypeForEnvBoxes));
        }
    }

    public double MaxValueForDisplay
    {
        get => _maxValueForDisplay;
        set
        {
            _maxValueForDisplay = value;
            OnPropertyChanged(nameof(MaxValueForDisplay));
        }
    }

    public double MinValueForDisplay
    {
        get => _minValueForDisplay;
        set
        {
            _minValueForDisplay = value;
            OnPropertyChanged(nameof(MinValueForDisplay));
        }
    }

    public Visibility ElevationBaseVisibility
    {
        get => _elevationBaseVisibility;
        set
        {
            _elevationBaseVisibility = value;
            OnPropertyChanged(nameof(ElevationBaseVisibility));
        }
    }

    /// <summary>
    /// Wraps the topo exporter's points in a collection view grouped by their Caption property.
    /// </summary>
    private ListCollectionView GetElevationBases()
    {
        var collectionView =
            new ListCollectionView(IoCContainer.ResolveMain<ITopoExporter>().GetPoints().ToList());
        collectionView.GroupDescriptions?.Add(new PropertyGroupDescription("Caption"));
        return collectionView;
    }


    public IList<EnvRangeSchema> RangeSchemas
    {
        get => _rangeSchemas;
        set
        {
            _rangeSchemas = value;
            OnPropertyChanged(nameof(RangeSchemas));
        }
    }

    public EnvRangeSchema SelectedRangeSchema
    {
        get => _selectedRangeSchema;
        set
        {
            // The field is assigned first because every following step reads the new schema.
            _selectedRangeSchema = value;
            // Legend items are collected with the raw bounds, not the display ones.
            RangeElementForDisplays = _selectedRangeSchema.CollectElementsInRange(Document, _minValue, _maxValue);
            // OK and Apply stay disabled unless at least one legend item is visible.
            IsOkApplyEnabled = RangeElementForDisplays.Any(x => x.IsVisible == Visibility.Visible);
            OnCloseAnalysisHandler(_maxValue);
            AfterCloseAnalysisHandler(_minValue);
            ElevationBaseDescription = IoCContainer.ResolveMain<ITopoExporter>()
                .GetLevelName(SelectedRangeSchema.ElevationBaseElementGuid);
            OnPropertyChanged(nameof(SelectedRangeSchema));
        }
    }

    public bool IsOkApplyEnabled
    {
        get => _isOkApplyEnabled;
        set
        {
            _isOkApplyEnabled = value;
            OnPropertyChanged(nameof(IsOkApplyEnabled));
        }
    }

    public IList<LegendItem> RangeElementForDisplays
    {
        get => _rangeElementForDisplays;
        set
        {
            _rangeElementForDisplays = value;
            OnPropertyChanged(nameof(RangeElementForDisplays));
        }
    }


    /// <summary>
    /// Always records that closing happened; only when no command has already ended the analysis
    /// does it register Completed and send Escape, so the phase is registered once.
    /// </summary>
    public void Close()
    {
        _isNeedSaveAfterClosing = true;
        if (_isNeedCloseAnal)
        {
            return;
        }

        _filterRegistry.Register(AnalysisPhase.Completed);
        _pressKey.Esc();
    }

    /// <summary>
    /// Matches on Name, whereas the constructor matches on Guid; schemaName must match some schema,
    /// since the setter dereferences the selected value.
    /// </summary>
    public void SelectRangeSchemaByName(string schemaName)
    {
        // ReSharper disable once ArrangeMethodOrOperatorBody
        SelectedRangeSchema =
            RangeSchemas.FirstOrDefault(x => x.Name == schemaName);
    }

    public void SetIsFinished(bool param)
    {
        _isNeedCloseAnal = param;
    }

    public void SetIsClosing(bool param)
    {
        _isNeedSaveAfterClosing = param;
    }

    public bool GetIsClosing()
    {
        return _isNeedSaveAfterClosing;
    }

    public string ElevationBaseDescription
    {
        get => _elevationBaseDescription;
        set
        {
            _elevationBaseDescription = value;
            OnPropertyChanged(nameof(ElevationBaseDescription));
        }
    }
}
