/*
 * Runs an elevation or slope colour analysis, or a scheme edit, against the active Revit document.
 * Both public runs first call the licence menu and stop silently if it throws. They then remember
 * the application and document and do all work inside one transaction group: success assimilates
 * the group into a single undo step, while an exception shows a dialog, cancels the licence
 * session and rolls everything back. InitPrepare loads the shared services for a run, and
 * ClassDisposer resets them in the finally block. OnStartUp builds translations and wires the
 * document updaters when Revit starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities.MaterialsManagerNS;
using ColorAnalyseCommonSchemas.Entities.ParametersManagerNS;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using ColorAnalyseCommonSchemas.Misc;
using ColorAnalyseCommonSchemas.RevitFacadeNS;
using EnvironmentTextBox;
using static ColorAnalyseCommonSchemas.Entities.MultilangManagerNS.MultiLangKey;

internal sealed class RevitFacade : IRevitFacade
{
    private readonly ISettingsWriter _settingsWriter;
    private readonly AnalysisNavigator _analysisNavigator;
    private readonly IItemProvider _itemProvider;
    private readonly IAccessChecker _accessChecker;
    private readonly IMultilangProvider _multilangProvider;
    private readonly ITopoExporter _topoExporter;
    private readonly IRangeService _rangeService;
    private readonly IFilterRegistry _filterRegistry;
    private readonly IAnalysisLauncher _analysisLauncher;
    private readonly ITemplateLifecycle _templateLifecycle;
    private readonly LegendManager _legendManager;
    private readonly IAnalysisRecordsJournal _analysisRecordsJournal;
    private readonly IRecordProvider _recordProvider;
    private readonly IMaterialsManager _materialsManager;
    private readonly IParametersManager _parametersManager;
    private readonly ICalculationService _calculationService;
    private readonly IExporterResolver _exporterResolver;
    private readonly IDocumentCleaner _documentCleaner;
    private readonly IAnalysisRunner _analysisRunner;
    private readonly IDocumentChangeUpdater _documentChangeUpdater;
    private readonly IDocumentUpdater _documentUpdater;
    private readonly IColorPalette _colorPalette;
    private readonly IDocumentInitializer _documentInitializer;
    private readonly EditPermissionChecker _editPermissionChecker;
    /// <summary>
    /// Set by SaveSettings at the start of each run and read by every private step, so SaveSettings
    /// must come first.
    /// </summary>
    private UIApplication _uiapp;
    private Document _doc;
    public RevitFacade(ISettingsWriter settingsWriter, AnalysisNavigator analysisNavigator, IItemProvider itemProvider, IAccessChecker accessChecker, IMultilangProvider multilangProvider, ITopoExporter topoExporter, IRangeService rangeService, IFilterRegistry filterRegistry, IAnalysisLauncher analysisLauncher, ITemplateLifecycle templateLifecycle, LegendManager legendManager, IAnalysisRecordsJournal analysisRecordsJournal, IRecordProvider recordProvider, IMaterialsManager materialsManager, IParametersManager parametersManager, ICalculationService calculationService, IExporterResolver exporterResolver, IDocumentCleaner documentCleaner, IAnalysisRunner analysisRunner, IDocumentChangeUpdater documentChangeUpdater, IDocumentUpdater documentUpdater, IColorPalette colorPalette, IDocumentInitializer documentInitializer, EditPermissionChecker editPermissionChecker)
    {
        _settingsWriter = settingsWriter;
        _analysisNavigator = analysisNavigator;
        _itemProvider = itemProvider;
        _accessChecker = accessChecker;
        _multilangProvider = multilangProvider;
        _topoExporter = topoExporter;
        _rangeService = rangeService;
        _filterRegistry = filterRegistry;
        _analysisLauncher = analysisLauncher;
        _templateLifecycle = templateLifecycle;
        _legendManager = legendManager;
        _analysisRecordsJournal = analysisRecordsJournal;
        _recordProvider = recordProvider;
        _materialsManager = materialsManager;
        _parametersManager = parametersManager;
        _calculationService = calculationService;
        _exporterResolver = exporterResolver;
        _documentCleaner = documentCleaner;
        _analysisRunner = analysisRunner;
        _documentChangeUpdater = documentChangeUpdater;
        _documentUpdater = documentUpdater;
        _colorPalette = colorPalette;
        _documentInitializer = documentInitializer;
        _editPermissionChecker = editPermissionChecker;
    }
    public void Start(UIApplication uiapp, AnalysType analysType)
    {
        if (!CheckActivateLitence(uiapp)) return;
        // Must run before the TransactionGroup is created, because it supplies _doc.
        SaveSettings(uiapp);
        using (var stransGroup = new TransactionGroup(_doc))
        {
            stransGroup.IsFailureHandlingForcedModal = false;
            stransGroup.Start(Получить_Имя_Трансакционной_Группы(analysType));
            try
            {
                // A return inside StartAnalys (no room chosen, no record, no access) still reaches
                // Assimilate, so the changes made during preparation are kept.
                StartAnalys(analysType);
                stransGroup.Assimilate();
            }
            catch (Exception e)
            {
                new TaskDialog("Color analysis")
                {
                    MainInstruction = e.Message,
                    MainContent = e.StackTrace
                }.Show();
                // The licence session is cancelled before the rollback; ClassDisposer runs
                // afterwards whether the run failed or succeeded.
                CancelAnalys(uiapp);
                stransGroup.RollBack();
            }
            finally
            {
                ClassDisposer();
            }
        }
    }
    /// <summary>
    /// Reverses what InitPrepare and the run set up: it clears the loaded schemes, resets the
    /// settings and the runner, closes the edit window and rebuilds the journal from stored
    /// schemas.
    /// </summary>
    private void ClassDisposer()
    {
        _colorPalette.ClearSchemes();
        _settingsWriter.Reset();
        _analysisLauncher.CloseEditAnalysSchemeWindow();
        _templateLifecycle.Stop();
        _legendManager.Clear();
        _materialsManager.Dispose();
        _analysisRecordsJournal.InitFromCollectedDataStorageSchemas();
        _calculationService.Clear();
        _analysisRunner.Reset();
    }
    public void OnStartUp(UIControlledApplication app)
    {
        // Translations are built before any other startup step.
        _multilangProvider.BuildTranslationLib();
        _documentChangeUpdater.Initialize(app);
        _documentUpdater.Update();
        _documentInitializer.Initialize();
    }
    public void StartEditScheme(UIApplication uiapp)
    {
        if (!CheckActivateLitence(uiapp)) return;
        SaveSettings(uiapp);
        using (var stransGroup = new TransactionGroup(_doc))
        {
            stransGroup.IsFailureHandlingForcedModal = false;
            stransGroup.Start("Edit color scheme");
            try
            {
                StartEdit();
                stransGroup.Assimilate();
            }
            catch (Exception e)
            {
                new TaskDialog("Color analysis")
                {
                    MainInstruction = e.Message,
                    MainContent = e.StackTrace
                }.Show();
                CancelAnalys(uiapp);
                stransGroup.RollBack();
            }
            finally
            {
                ClassDisposer();
            }
        }
    }
    private void StartEdit()
    {
        InitPrepare();
        // Passing Slope here means the access checker is always consulted for editing, even though
        // the launch below uses Elevation.
        if (!ПолучитьАнализируемыеМоделиОстальныеКатегории(AnalysType.Slope))
        {
            // Without access, the licence session is cancelled and nothing is launched; the caller
            // still assimilates the group.
            CancelAnalys(_uiapp);
            return;
        }
        _filterRegistry.Register(AnalysisStatus.Editing);
        _analysisLauncher.Launch(_uiapp, AnalysType.Elevation, true);
        // Editing runs the navigator with no source item and an empty record id.
        _analysisNavigator.RunAnalysis(_uiapp, null, string.Empty);
    }
    private void CancelAnalys(UIApplication uiapp)
    {
        LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(uiapp, System.Reflection.Assembly.GetExecutingAssembly().Location);
    }
    private void StartAnalys(AnalysType analysType)
    {
        InitPrepare();
        var selectedRoom = SelectRoom();
        // If no room is chosen, the analysis ends quietly and, unlike StartEdit, the licence
        // session is not cancelled here.
        if (selectedRoom == null) return;
        var analysisRecord = Создать_Если_Нет_И_Получить_Запись_О_Том_Какие_Были_Анализы(selectedRoom, analysType);
        if (analysisRecord.Equals(default(AnalysisRecord))) return;
        if (!ПолучитьАнализируемыеМоделиОстальныеКатегории(analysisRecord.AnalysType)) return;
        _filterRegistry.Register(AnalysisStatus.Analysing);
        // Settings are applied with the record's id before the navigator runs the analysis for
        // that room and record.
        _settingsWriter.Apply(_uiapp, analysisRecord.UniqueId, selectedRoom);
        _analysisNavigator.RunAnalysis(_uiapp, selectedRoom, analysisRecord.UniqueId);
    }
    private string Получить_Имя_Трансакционной_Группы(AnalysType analysType)
    {
        // Any type other than Elevation gets the slope group name.
        if (analysType.Equals(AnalysType.Elevation))
            return _multilangProvider.GetText(TransactGrElevationAnalysis);
        return _multilangProvider.GetText(TransactGrSlopeAnalysis);
    }
    /// <summary>
    /// Cleans the document in its own committed transaction, nested inside the caller's transaction
    /// group, so a rollback of the group also undoes the cleanup.
    /// </summary>
    private void ЭкранЗаблокирован()
    {
        using (Transaction trans = new Transaction(_doc))
        {
            trans.Start("Prepare analysis");
            _documentCleaner.Clean(_doc);
            trans.Commit();
        }
    }
    private AnalysisRecord Создать_Если_Нет_И_Получить_Запись_О_Том_Какие_Были_Анализы(AnalysisSource selectedRoom, AnalysType analysType)
    {
        // Reuses the first journal record with this source name, unit and analysis type, so
        // repeated runs of the same analysis share one record id.
        AnalysisRecord record = _analysisRecordsJournal.FindRecords(selectedRoom.GetName(), selectedRoom.GetUnit()).FirstOrDefault(a => a.AnalysType.Equals(analysType));
        if (record == null)
        {
            // A new record is added to the journal before it is returned.
            var newRecord = Получить_Запись_О_Том_Какие_Были_Анализы(selectedRoom, analysType);
            _analysisRecordsJournal.AddRecords(new List<AnalysisRecord> {newRecord});
            return newRecord;
        }
        return record;
    }
    private AnalysisRecord Получить_Запись_О_Том_Какие_Были_Анализы(AnalysisSource selectedRoom, AnalysType analysType)
    {
        // Only Slope maps to a Slope record; every other type produces an Elevation record. Each
        // new record gets a fresh GUID as its UniqueId.
        switch (analysType)
        {
            case AnalysType.Slope:
                AnalysisRecord result = new AnalysisRecord
                {
                    AnalysType = AnalysType.Slope,
                    ElementUniqueId = selectedRoom.GetName(),
                    LinkInstanceUniqueId = selectedRoom.GetUnit(),
                    MainElementArea = selectedRoom.GetOffset(),
                    UniqueId = Guid.NewGuid().ToString()
                };
                return result;
            default:
                AnalysisRecord result2 = new AnalysisRecord
                {
                    AnalysType = AnalysType.Elevation,
                    ElementUniqueId = selectedRoom.GetName(),
                    LinkInstanceUniqueId = selectedRoom.GetUnit(),
                    MainElementArea = selectedRoom.GetOffset(),
                    UniqueId = Guid.NewGuid().ToString()
                };
                return result2;
        }
    }
    private AnalysisSource SelectRoom()
    {
      return _itemProvider.ProvideItem(_uiapp);
    }
    /// <summary>
    /// Sets up the shared services for one run; the document cleanup transaction runs after the
    /// journal is read from the document and just before the ranges are prepared.
    /// </summary>
    private void InitPrepare()
    {
        _colorPalette.LoadSchemes();
        _analysisRunner.Run(_uiapp);
        _topoExporter.Load(_doc);
        _filterRegistry.Register(AnalysisPhase.Idle);
        _legendManager.Prepare();
        _parametersManager.Init(_uiapp);
        _analysisRecordsJournal.InitFromDocument(_doc);
        _templateLifecycle.Start();
        _calculationService.Recalculate();
        ЭкранЗаблокирован();
        _rangeService.Prepare(_doc);
    }
    private bool ПолучитьАнализируемыеМоделиОстальныеКатегории(AnalysType analysType)
    {
        // Elevation needs no access check; Slope is allowed only if the access checker agrees for
        // the current application.
        if (!analysType.Equals(AnalysType.Slope)) return true;
       return _accessChecker.CanAccess(_uiapp);
    }
    private bool CheckActivateLitence(UIApplication uiapp)
    {
        try
        {
        // Any exception from the licence menu counts as a refusal, and the caller returns before
        // it touches the document.
        LicenseManager.EnvLicenseManagerProvider.GetInstance().Menu(uiapp, System.Reflection.Assembly.GetExecutingAssembly().Location);
            return true;
        }
        catch
        {
            return false;
        }
    }
    private void SaveSettings(UIApplication uiapp)
    {
        _uiapp = uiapp;
        _doc = uiapp.ActiveUIDocument.Document;
        var var = EnvTextBox.UnitTypeProperty;
    }
}
