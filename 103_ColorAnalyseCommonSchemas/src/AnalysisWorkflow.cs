/*
 * Runs one colour analysis session inside a single Revit transaction group. SetRequiredData stores
 * the application, document, selection, analysis type and source data that every later step reads,
 * so it must run first. Window data is then refreshed from the document. Compute loops over phases
 * read from the filter registry, and each handler registers the next phase, until Completed or an
 * Editing status ends the loop. A final transaction syncs materials, saves the journal and deletes
 * old section shapes, and Assimilate folds every inner transaction into one undo step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ColorAnalyseCommonSchemas.Entities.MaterialsManagerNS;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using ColorAnalyseCommonSchemas.Misc;
using LicenseManager;


internal sealed class AnalysisWorkflow : AnalysisNavigator
{
    private readonly IFilterRegistry _filterRegistry;
    private readonly IAnalysisLauncher _analysisLauncher;
    private readonly ISettingsWriter _settingsWriter;
    private readonly IRangeService _rangesManager;
    private readonly IMultilangProvider _multiLangManager;
    private readonly IElementColorizer _elementColorizer;
    private readonly IMaterialsManager _materialsManager;
    private readonly IGeometryBuilder _geometryBuilder;
    private readonly IAnalysisRecordsJournal _analysisRecordsJournal;
    private readonly IRangeMerger _rangeMerger;
    private readonly IElementFilterFactory _elementFilterFactory;
    private readonly ILanguageLoader _languageLoader;
    private readonly IFlagProvider _flagProvider;
    private readonly IViewUpdater _viewUpdater;
    private readonly ISelectionHandler _selectionHandler;
    /// <summary>
    /// These five fields stay unset until SetRequiredData assigns them at the start of each
    /// RunAnalysis call.
    /// </summary>
    private UIApplication _uiApplication = null!;
    private Document _document = null!;
    private Selection _selection = null!;
    private AnalysType _analysType;
    private AnalysisSource _jsonData = null!;
    private string _analysisContoursId = null!;


    public AnalysisWorkflow(
        IFilterRegistry filterRegistry,
        IAnalysisLauncher analysisLauncher,
        ISettingsWriter settingsWriter,
        IRangeService rangesManager,
        IMultilangProvider multiLangManager,
        IElementColorizer elementColorizer,
        IMaterialsManager materialsManager,
        IGeometryBuilder geometryBuilder,
        IAnalysisRecordsJournal analysisRecordsJournal,
        IRangeMerger rangeMerger,
        IElementFilterFactory elementFilterFactory,
        ILanguageLoader languageLoader,
        IFlagProvider flagProvider,
        IViewUpdater viewUpdater,
        ISelectionHandler selectionHandler)
    {
        _filterRegistry = filterRegistry;
        _analysisLauncher = analysisLauncher;
        _settingsWriter = settingsWriter;
        _rangesManager = rangesManager;
        _multiLangManager = multiLangManager;
        _elementColorizer = elementColorizer;
        _materialsManager = materialsManager;
        _geometryBuilder = geometryBuilder;
        _analysisRecordsJournal = analysisRecordsJournal;
        _rangeMerger = rangeMerger;
        _elementFilterFactory = elementFilterFactory;
        _languageLoader = languageLoader;
        _flagProvider = flagProvider;
        _viewUpdater = viewUpdater;
        _selectionHandler = selectionHandler;
    }


    /// <summary>
    /// The order is fixed: stored state first, then the group, window data, the phase loop and the
    /// final cleanup, all inside the group so they undo together.
    /// </summary>
    public override void RunAnalysis(UIApplication uiApplication, AnalysisSource jsonData, string analysisContoursUniqueId)
            {
            SetRequiredData(uiApplication, jsonData, analysisContoursUniqueId);
            using var transactionGroup = new TransactionGroup(_document);
            var title = GetTitleForTransactionGroup();

            transactionGroup.IsFailureHandlingForcedModal = false;
            transactionGroup.Start(title);
            SetRequiredDataToMainWindowFromDocumentElements(uiApplication);
            Compute();
            LoadColorSchemeIfFinalComputationState();
            // Assimilate merges the transactions committed inside the group into a single undo
            // record.
            transactionGroup.Assimilate();
            }

    /// <summary>
    /// Runs after every Compute exit, Completed or Editing alike. In one transaction it pushes
    /// appearance colours to the materials in use, deletes unused materials, saves the journal,
    /// removes old section shapes and validates the ranges.
    /// </summary>
    private void LoadColorSchemeIfFinalComputationState()
    {
        using var transaction = new Transaction(_document);
        transaction.Start("Load color scheme");
        _materialsManager.SetMaterialsAppearanceColorToMaterialsInUse();
        _materialsManager.DeleteUnusedMaterials();

        _analysisRecordsJournal.SaveToDocument();
        RemovePreviousSectionShapesForContoursAndModel();

        _rangesManager.Validate(_document);

        transaction.Commit();
    }

    /// <summary>
    /// Finds DirectShape elements that pass the factory filter. The filter is used both as a
    /// collector filter and again per element through PassesFilter.
    /// </summary>
    private void RemovePreviousSectionShapesForContoursAndModel()
    {
        var filter = _elementFilterFactory.CreateFilter();

        var elevationSectionLinesShape = new FilteredElementCollector(_document)
            .OfClass(typeof(DirectShape))
            .WherePasses(filter)
            .Cast<DirectShape>()
            .Where(filter.PassesFilter)
            .ToList();

        var elevationSectionLinesShapeUniqueIds = elevationSectionLinesShape.Select(x => x.UniqueId).ToList();
        // Journal schemas are removed by unique id before the elements are deleted, while the
        // elements are still valid and their ids can be read.
        _analysisRecordsJournal.RemoveSchemasByColorAnalysElementUniqueId(elevationSectionLinesShapeUniqueIds);

        var elevationSectionLinesShapeElementIds = elevationSectionLinesShape.Select(x => x.Id).ToList();
        // Delete is skipped when no shapes were found.
        if (elevationSectionLinesShapeElementIds.Any())
        {
            _document.Delete(elevationSectionLinesShapeElementIds);
        }
    }

    private void SetRequiredData(UIApplication uiApplication, AnalysisSource jsonData, string analysisContoursId)
    {
        _uiApplication = uiApplication;
        _document = uiApplication.ActiveUIDocument.Document;
        _selection = uiApplication.ActiveUIDocument.Selection;
        // The analysis type comes from the journal record for the contours id, not from the source
        // data.
        _analysType = _analysisRecordsJournal.GetAnalysType(analysisContoursId);
        _jsonData = jsonData;
        _analysisContoursId = analysisContoursId;
    }

    private string GetTitleForTransactionGroup()
    {
        // Any type other than Elevation, Undefined included, gets the slope title.
        return _analysType.Equals(AnalysType.Elevation)
            ? _multiLangManager.GetText(MultiLangKey.TransactGrElevationAnalysis)
            : _multiLangManager.GetText(MultiLangKey.TransactGrSlopeAnalysis);
    }

    /// <summary>
    /// A state machine over registry phases. Idle repeats a blocking empty pick until the registry
    /// phase changes, and most other handlers register Idle or a further phase before continuing.
    /// EditAnalysis returns only while the status is Editing; otherwise it cancels and loops.
    /// Completed returns, and an unknown phase throws.
    /// </summary>
    private void Compute()
    {
        while (true)
        {
            switch (_filterRegistry.GetPhase())
            {
                case AnalysisPhase.Idle:
                    PickEmptyObject();
                    continue;
                case AnalysisPhase.OpenAnalysisWindow:
                    OpenAnalysisWindow();
                    continue;
                case AnalysisPhase.EditAnalysis:
                    if (_filterRegistry.GetStatus().Equals(AnalysisStatus.Editing))
                        return;

                    CancelTransactionGroup();
                    continue;
                case AnalysisPhase.UpdateRanges:
                    ProceedWithAllSchemes();
                    continue;
                case AnalysisPhase.UpdateRangesAndEdit:
                    ProceedWithAllSchemesAndEdit();
                    continue;
                case AnalysisPhase.Completed:
                    return;
                case AnalysisPhase.ApplyColors:
                    ProceedWithNewScheme();
                    continue;
                case AnalysisPhase.DeleteAnalysis:
                    ProceedWithRemainingSchemas();
                    continue;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Deletes the colour analysis elements of the selected records. It registers Idle first, so
    /// every early return still leaves the loop at Idle.
    /// </summary>
    private void ProceedWithRemainingSchemas()
    {
        _filterRegistry.Register(AnalysisPhase.Idle);

        var schemasRecords = _analysisLauncher.GetSelectedName();
        var existRecords = _analysisRecordsJournal.GetRecordsBySchemaUniqueId(schemasRecords);

        // When records exist but the flag provider reports false, nothing is removed or deleted.
        if (existRecords.Any() && !CheckAllAreWithMeshes())
        {
            return;
        }

        // Element ids are gathered before the journal is changed below, because both lookups read
        // record data that RemoveRecords and the clearing calls discard.
        var validElementIdsInCurrentSchema =
            existRecords
                .Select(GetColorAnalysElement)
                .Where(CheckValid)
                .Select(m => m.Id)
                .ToList();

        // For each record, its range legend unique ids are mapped to elements; null or deleted
        // ones are dropped by CheckValid.
        var validElementIdsInOtherSchemas =
            existRecords
                .SelectMany(ColorAnalysisElementUniqueIdsForSchema)
                .Select(UniqueIdToElementMapper)
                .Where(CheckValid)
                .Select(m => m.Id)
                .ToList();
     

        
        _analysisLauncher.SetSelectedName(schemasRecords);
        // Every record except the current contours one is removed. For example, with records {A,
        // C} where C is the contours id, A is removed and C is kept but emptied below.
        _analysisRecordsJournal.RemoveRecords(
            existRecords.Except(new List<string>() { _analysisContoursId }).ToList());


        if (existRecords.Contains(_analysisContoursId))
        {
            _analysisRecordsJournal.SetColorAnalysUniqueId(_analysisContoursId, string.Empty);
            _analysisRecordsJournal.SetRangeLegendData(_analysisContoursId, new List<RangeLegendData>());
        }


        var allValidElements =
            validElementIdsInCurrentSchema.Concat(validElementIdsInOtherSchemas).ToList();

        // With no valid elements left, no delete transaction is opened.
        if (!allValidElements.Any())
        {
            return;
        }

        using var transaction = new Transaction(_document);
        transaction.Start("Delete color analysis elements");
        _document.Delete(allValidElements);
        transaction.Commit();
    }

    private bool CheckValid(Element element)
    {
        // GetElement can return null for an unknown unique id, and deleted elements report
        // IsValidObject false.
        return element != null && element.IsValidObject;
    }

    private bool CheckAllAreWithMeshes()
    {
        return _flagProvider.GetFlag();
    }

    private void ProceedWithAllSchemesAndEdit()
    {
        ProceedWithAllSchemes();
        _filterRegistry.Register(AnalysisPhase.EditAnalysis);
    }

    /// <summary>
    /// Wrapped in the license manager's Run and Finish calls. It stores every range from the
    /// launcher, keeps those matching the current type, merges them with that type's default
    /// schemas and loads languages for the merged Guids. Then it registers Idle.
    /// </summary>
    private void ProceedWithAllSchemes()
    {
       EnvLicenseManagerProvider.GetInstance().Run(_uiApplication, Assembly.GetExecutingAssembly().Location);

       var allRanges = _analysisLauncher.GetRanges();
       // Default schemas are fetched before SetRanges replaces the stored ranges.
       var defaultSchemas = _rangesManager.GetRanges(_analysType);
       
       _rangesManager.SetRanges(
           allRanges.Select(m => m).ToList());
       
       var currentAreElevationRanges = allRanges.Where(m => IsElevatioRange(m, _analysType)).ToList();
       var allBuiltInIds = _rangeMerger.MergeRanges(currentAreElevationRanges, defaultSchemas);
       
       _languageLoader.LoadLanguages(_uiApplication, allBuiltInIds.Select(m => m.Guid).ToList());
       _filterRegistry.Register(AnalysisPhase.Idle);

       EnvLicenseManagerProvider.GetInstance().Finish(_uiApplication, Assembly.GetExecutingAssembly().Location);
    }

    private bool IsElevatioRange(EnvRangeSchema o, AnalysType analysType)
    {       
        
        // An Undefined analysis type accepts every range schema.
        if (analysType.Equals(AnalysType.Undefined))
        {
            return true;
        }                                                                                                                                              
        return o.AnalysType.Equals(analysType);
    }

    /// <summary>
    /// Colours elements with the selected range schema. It registers Completed if the settings
    /// writer reports closing and Idle otherwise, then selects the element whose unique id the
    /// journal holds for the contours record.
    /// </summary>
    private void ProceedWithNewScheme()
    {
       EnvLicenseManagerProvider.GetInstance().Run(_uiApplication, Assembly.GetExecutingAssembly().Location);
        
        _elementColorizer.Colorize(_settingsWriter.GetSelectedRangeSchema(), _jsonData,
            _analysisContoursId);
        // The phase is registered before the selection step, so the loop's next phase is set even
        // though this method continues.
        var result = _settingsWriter.IsClosing() ? AnalysisPhase.Completed : AnalysisPhase.Idle;
        _filterRegistry.Register(result);

       var transferedElementUniqueId = _analysisRecordsJournal.GetColorAnalysElementUniqueId(_analysisContoursId);
       var transferedElementId = _document.GetElement(transferedElementUniqueId).Id;
        _selectionHandler.HandleSelection(_uiApplication, new List<ElementId>() { transferedElementId });


       EnvLicenseManagerProvider.GetInstance().Finish(_uiApplication, Assembly.GetExecutingAssembly().Location);
    }

    /// <summary>
    /// Reached from EditAnalysis when the status is not Editing. It always applies the settings.
    /// Only when the launcher closed by OK does it also apply the type's stored ranges and then the
    /// launcher's ranges, the launcher's last. It then returns to Idle.
    /// </summary>
    private void CancelTransactionGroup()
    {
        _settingsWriter.Apply(_uiApplication, _analysisContoursId,
            _jsonData);

        if (_analysisLauncher.IsClosedByOk())
        {
            _settingsWriter.Apply(_rangesManager.GetRanges(_analysType));
            _settingsWriter.Apply(_analysisLauncher.GetRanges());
        }

        _filterRegistry.Register(AnalysisPhase.Idle);
    }

    /// <summary>
    /// Opens the window for the current type, then opens it again with the selected schema name,
    /// and returns to Idle.
    /// </summary>
    private void OpenAnalysisWindow()
    {
        _analysisLauncher.Launch(_uiApplication, _analysType, false);
        _analysisLauncher.Launch(_settingsWriter.GetSelectedSchemaName());
        _filterRegistry.Register(AnalysisPhase.Idle);
    }

    /// <summary>
    /// PickObject with ObjectType.Nothing blocks until the pick ends. Revit raises an exception
    /// when the user cancels, and this catch swallows every exception so the loop can read the next
    /// phase.
    /// </summary>
    private void PickEmptyObject()
    {
        try
        {
            _selection.PickObject(ObjectType.Nothing);
        }
        catch
        {
            // closing window is OK.
        }
    }

    /// <summary>
    /// In one transaction it colours elements from the application, initialises materials and
    /// builds geometry. The active view is refreshed only when the registry status is None.
    /// </summary>
    private void SetRequiredDataToMainWindowFromDocumentElements(UIApplication uiApplication)
    {
        using var transaction = new Transaction(_document);
        transaction.Start("Set data to windows");

        _elementColorizer.Colorize(uiApplication);
        _materialsManager.Init(_document);
        _geometryBuilder.Build(_document);

        if (_filterRegistry.GetStatus().Equals(AnalysisStatus.None))
        {
            _viewUpdater.UpdateView(uiApplication, _uiApplication.ActiveUIDocument.ActiveGraphicalView);
        }


       transaction.Commit();
    }

    /// <summary>
    /// Resolves a record's colour analysis element through the unique id stored in the journal. The
    /// result may be null.
    /// </summary>
    private Element GetColorAnalysElement(string uniqueId)
    {
        var colorAnalysElementUniqueId = _analysisRecordsJournal.GetColorAnalysElementUniqueId(uniqueId);
        var result = _document.GetElement(colorAnalysElementUniqueId);
        return result;
    }

    /// <summary>
    /// Yields the range legend unique ids stored for one record; the sequence is lazy and is read
    /// during SelectMany.
    /// </summary>
    private IEnumerable<string> ColorAnalysisElementUniqueIdsForSchema(string schemaUniqueId)
    {
        var allSchemes = _analysisRecordsJournal.GetRangeLegendData(schemaUniqueId);
        var result = allSchemes.Select(m => m.RangeLegendUniqueId);
        return result;
    }

    private Element UniqueIdToElementMapper(string uniqueId)
    {
        var result = _document.GetElement(uniqueId);
        return result;
    }

    /// <summary>
    /// The same range test, bound to the current analysis type.
    /// </summary>
    private bool IsElevation(EnvRangeSchema o)
    {
        return IsElevatioRange(o, _analysType);
    }
}
