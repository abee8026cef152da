/*
 * Declares the services behind a Revit colour analysis, most of which only keep the dependencies
 * or values passed to their constructors. ParameterManager is the one with working logic here:
 * once Init has captured the active document and application, it writes analysis values onto a
 * material and reads back a host id and an order from an element's parameters.
 * RenameDialogViewModel backs a naming dialog through data binding, raising PropertyChanged from
 * each property setter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using ColorAnalyseCommonSchemas.Misc;
using Visibility = System.Windows.Visibility;

/// <summary>
/// Holds a running total and two per-key value tables, but its constructor sets none of them, so
/// both dictionaries start as null.
/// </summary>
internal sealed class GeometryCalculator : IAnalysisValueProvider {
    private double _totalValue;
    private Dictionary<string, double> _valuesByKey;
    private Dictionary<string, double> _extraValuesByKey;

    public GeometryCalculator() {
    }
}

/// <summary>
/// Receives fifteen collaborators through its constructor and keeps them in read-only fields. The
/// Revit application, document, selection, analysis type and surface source are separate mutable
/// fields, so they can be replaced between runs without rebuilding the object.
/// </summary>
internal sealed class AnalysisRunner : IAnalysisStarter {
    private readonly IItemReceiver _itemReceiver;
    private readonly IAnalysisRunner _analysisRunner;
    private readonly IEnvRangeApplier _rangeApplier;
    private readonly IEnvRangeRepository _rangeRepository;
    private readonly IMultilangTranslator _translator;
    private readonly IEnvRangeCommand _rangeCommand;
    private readonly ColorAnalyseCommonSchemas.Entities.MaterialsManagerNS.IMaterialsManager _materialsManager;
    private readonly ITessellationProcessor _tessellationProcessor;
    private readonly ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS.IAnalysisRecordsJournal _recordsJournal;
    private readonly IEnvRangeMerger _rangeMerger;
    private readonly IElementFilterSource _filterSource;
    private readonly INameListPresenter _nameListPresenter;
    private readonly IFlagProvider _flagProvider;
    private readonly IViewApplier _viewApplier;
    private readonly IElementSelector _elementSelector;
    private UIApplication _uiApplication;
    private Document _document;
    private Selection _selection;
    private AnalysType _analysType;
    private SurfaceSource _surfaceSource;

    /// <summary>
    /// Stays null until a record name is assigned.
    /// </summary>
    private string? _currentRecordName;

    public AnalysisRunner(IItemReceiver itemReceiver, IAnalysisRunner analysisRunner, IEnvRangeApplier rangeApplier, IEnvRangeRepository rangeRepository, IMultilangTranslator translator, IEnvRangeCommand rangeCommand, ColorAnalyseCommonSchemas.Entities.MaterialsManagerNS.IMaterialsManager materialsManager, ITessellationProcessor tessellationProcessor, ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS.IAnalysisRecordsJournal recordsJournal, IEnvRangeMerger rangeMerger, IElementFilterSource filterSource, INameListPresenter nameListPresenter, IFlagProvider flagProvider, IViewApplier viewApplier, IElementSelector elementSelector) {
        _itemReceiver = itemReceiver;
        _analysisRunner = analysisRunner;
        _rangeApplier = rangeApplier;
        _rangeRepository = rangeRepository;
        _translator = translator;
        _rangeCommand = rangeCommand;
        _materialsManager = materialsManager;
        _tessellationProcessor = tessellationProcessor;
        _recordsJournal = recordsJournal;
        _rangeMerger = rangeMerger;
        _filterSource = filterSource;
        _nameListPresenter = nameListPresenter;
        _flagProvider = flagProvider;
        _viewApplier = viewApplier;
        _elementSelector = elementSelector;
    }
}

/// <summary>
/// Immutable description of one colour band: a name, a display label, the lower and upper bound of
/// the value range, and the analysis type it belongs to. The constructor stores the bounds exactly
/// as given and does not check their order.
/// </summary>
internal sealed class ColorRangeDefinition {
    private readonly string _name;
    private readonly string _label;
    private readonly double _minValue;
    private readonly double _maxValue;
    private readonly AnalysType _analysType;

    public ColorRangeDefinition(string name, string label, double minValue, double maxValue, AnalysType analysType) {
        _name = name;
        _label = label;
        _minValue = minValue;
        _maxValue = maxValue;
        _analysType = analysType;
    }
}

/// <summary>
/// Groups range schemas by analysis type, using the range store, palette provider and translator
/// passed to its constructor.
/// </summary>
internal sealed class AnalysisRangeProvider : IEnvRangeRepository {
    private readonly IEnvRangeStore _rangeStore;
    private readonly IColorPaletteProvider _paletteProvider;
    private readonly IMultilangTranslator _translator;
    /// <summary>
    /// Keyed by analysis type, so each type owns its own list of range schemas.
    /// </summary>
    private IDictionary<AnalysType, IList<EnvRangeSchema>> _rangesByType;

    /// <summary>
    /// Null until a document is assigned.
    /// </summary>
    private Document? _document;

    public AnalysisRangeProvider(IEnvRangeStore rangeStore, IColorPaletteProvider paletteProvider, IMultilangTranslator translator) {
        _rangeStore = rangeStore;
        _paletteProvider = paletteProvider;
        _translator = translator;
    }
}

internal sealed partial class ParameterManager : ColorAnalyseCommonSchemas.Entities.ParametersManagerNS.IParametersManager {
    private readonly ColorAnalyseCommonSchemas.Entities.DefaultMaterialManagerNS.IDefaultMaterialManager _defaultMaterialManager;

    /// <summary>
    /// Both fields stay null until Init runs, so Init must be called before any work that needs the
    /// active document or application.
    /// </summary>
    private Document? _document;

    private Autodesk.Revit.ApplicationServices.Application? _application;

    /// <summary>
    /// Overwritten on each SetParametersToMaterial call before the registration check, so the rest
    /// of that call sees the spec matching the current analysis type.
    /// </summary>
    private ForgeTypeId _specTypeId;

    /// <summary>
    /// Range has no entry at start, so every SetParametersToMaterial call invokes
    /// RegisterRangeParameter until this dictionary holds a Range key.
    /// </summary>
    private Dictionary<ParameterKind, Guid> _parameterGuids = new Dictionary<ParameterKind, Guid>() {
        { ParameterKind.HostId, new Guid(StringResources.aex(-203467583)) },
        { ParameterKind.Order, new Guid(StringResources.aex(-203467490)) }
    };

    public ParameterManager(ColorAnalyseCommonSchemas.Entities.DefaultMaterialManagerNS.IDefaultMaterialManager defaultMaterialManager) {
        _defaultMaterialManager = defaultMaterialManager;
    }

    /// <summary>
    /// Takes the document and the application from the active UI document, so a document must be
    /// open in the session.
    /// </summary>
    public void Init(UIApplication uiApplication) {
        _document = uiApplication.ActiveUIDocument.Document;
        _application = uiApplication.ActiveUIDocument.Application.Application;
    }

    public void SetParametersToMaterial(Material material, IList<string> values, AnalysType analysType) {
        // Slope analyses get the slope spec; every other analysis type falls back to length.
        _specTypeId = analysType.Equals(AnalysType.Slope)
            ? SpecTypeId.Slope
            : SpecTypeId.Length;
        if (!_parameterGuids.ContainsKey(ParameterKind.Range)) {
            RegisterRangeParameter();
        }

        // Enum.GetValues returns the kinds ordered by value (Range 0, HostId 1, Order 2), so
        // values is read by position in that order and must hold at least three entries, or the
        // indexer throws.
        Array kinds = Enum.GetValues(typeof(ParameterKind));
        for (int index = 0; index < kinds.Length; index++) {
            // Blank entries are skipped. For example, {"", "12345", "2"} sets only HostId and
            // Order and leaves Range untouched on the material.
            if (!string.IsNullOrWhiteSpace(values[index])) {
                SetMaterialParameter(material, (ParameterKind)kinds.GetValue(index), values[index]);
            }
        }
    }

    public ElementId GetHostId(Element element) {
        // Uses the first parameter that satisfies IsHostIdParameter. A missing parameter, or one
        // not stored as a string, gives InvalidElementId instead of an exception.
        Parameter? parameter = element.Parameters.Cast<Parameter>().FirstOrDefault(IsHostIdParameter);
        if (parameter is null || parameter.StorageType != StorageType.String) {
            return ElementId.InvalidElementId;
        }

        // The text is parsed as a 64-bit integer. "12345" becomes ElementId 12345, while "abc" or
        // an empty string becomes InvalidElementId.
        return long.TryParse(parameter.AsString(), out long hostId)
            ? new ElementId(hostId)
            : ElementId.InvalidElementId;
    }

    public int GetOrder(Element element) {
        Parameter? parameter = element.Parameters.Cast<Parameter>().FirstOrDefault(IsOrderParameter);
        if (parameter is null || parameter.StorageType != StorageType.String) {
            // int.MaxValue stands for "no order", so in an ascending sort these elements come
            // after every element with a parsed order.
            return int.MaxValue;
        }

        // A value such as "3" returns 3. Text that is not a whole number in int range, such as
        // "3.5" or "99999999999", falls back to int.MaxValue.
        return int.TryParse(parameter.AsString(), out int order)
            ? order
            : int.MaxValue;
    }

    /// <summary>
    /// The declaration order fixes the value positions SetParametersToMaterial expects in its
    /// values list.
    /// </summary>
    private enum ParameterKind {
        Range,
        HostId,
        Order
    }
}

internal sealed class RangeSchemaCollection : IColorPaletteProvider {
    private List<ColorScheme> _colorSchemes;
    private IMultilangTranslator _translator;

    public RangeSchemaCollection(IMultilangTranslator translator) {
        _translator = translator;
    }
}

internal sealed class DefaultLegendPresenter : IReferenceResolver {
    public DefaultLegendPresenter() {
    }
}

internal sealed class DefaultSchemaProvider : IOptionsProvider {
    public DefaultSchemaProvider() {
    }
}

internal sealed partial class RenameDialogViewModel : INotifyPropertyChanged {
    private bool _isConfirmed;

    private string? _previousText;

    private string? _newName;

    private string? _title;

    private Visibility _previousTextVisibility;

    /// <summary>
    /// The previous-name text is shown only for the Rename action and collapsed for every other
    /// action. Both text fields start as the given name, and the dialog starts unconfirmed until
    /// Confirm runs.
    /// </summary>
    public RenameDialogViewModel(string name, NameConflictAction action) {
        Title = GetTitle(action);
        PreviousTextVisibility = action.Equals(NameConflictAction.Rename)
            ? Visibility.Visible
            : Visibility.Collapsed;
        PreviousText = name;
        NewName = name;
        _isConfirmed = false;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public string? PreviousText {
        get {
            return _previousText;
        }

        set {
            _previousText = value;
            // Raises PropertyChanged with a name taken from the string resources, so bound
            // controls re-read the value. The same pattern is used in each setter below.
            OnPropertyChanged(StringResources.aex(-203462867));
        }
    }

    public string? NewName {
        get {
            return _newName;
        }

        set {
            _newName = value;
            OnPropertyChanged(StringResources.aex(-203462830));
        }
    }

    public RelayCommand<IExecutable> CancelCommand {
        get {
            // Each read creates a new command instance wrapping Cancel. OkCommand below does the
            // same with Confirm.
            return new RelayCommand<IExecutable>(new Action<IExecutable>(Cancel));
        }
    }

    public RelayCommand<IExecutable> OkCommand {
        get {
            return new RelayCommand<IExecutable>(new Action<IExecutable>(Confirm));
        }
    }

    public string? Title {
        get {
            return _title;
        }

        set {
            _title = value;
            OnPropertyChanged(StringResources.aex(-203462836));
        }
    }

    public Visibility PreviousTextVisibility {
        get {
            return _previousTextVisibility;
        }

        set {
            _previousTextVisibility = value;
            OnPropertyChanged(StringResources.aex(-203462792));
        }
    }
}

/// <summary>
/// Keeps the journal, reference resolver, range command, range repository and element selector
/// passed to its constructor. The document and UI application stay null until assigned.
/// </summary>
internal sealed class ExternalAnalysisHandler : INameListPresenter {
    private readonly IAnalysisRecordsJournal _recordsJournal;
    private readonly IReferenceResolver _referenceResolver;
    private readonly IEnvRangeCommand _rangeCommand;
    private readonly IEnvRangeRepository _rangeRepository;
    private readonly IElementSelector _elementSelector;

    private Document? _document;

    private UIApplication? _uiApplication;

    public ExternalAnalysisHandler(IAnalysisRecordsJournal recordsJournal, IReferenceResolver referenceResolver, IEnvRangeCommand rangeCommand, IEnvRangeRepository rangeRepository, IElementSelector elementSelector) {
        _recordsJournal = recordsJournal;
        _referenceResolver = referenceResolver;
        _rangeCommand = rangeCommand;
        _rangeRepository = rangeRepository;
        _elementSelector = elementSelector;
    }
}
