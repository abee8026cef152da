/*
 * Runs one pass of the surface tool in Revit. Each run closes the log window left by the previous
 * run, stores the UI application and active document, sets global tolerances and starts the view
 * services. The interactive path then takes its selection from the session provider and a builder,
 * while the path without interface assembles it from comment markers in the document. Both paths
 * open a logged filter step, pass the elements through the top element cleaner and, unless the
 * releasable reports released, build the surface inside a scope and save settings in a
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.SaveDialogNS;
using ResultingSurfaceIoC.Entities.TopElementCleanerNS;
using ResultingSurfaceIoC.Services;
using ResultingSurfaceIoC.Services.Common;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
#pragma warning disable 169
 
#pragma warning disable 1591

internal sealed partial class ResultingSurfaceFacade : IRevitApplicationFacade
{
  private readonly IElementCollector myElementCollector;
  private readonly HighlightSettings myHighlightSettings;
  private readonly ITopElementCleaner myTopElementCleaner;
  private readonly IViewColorizer myViewColorizer;
  private readonly IUnitFormatter myUnitFormatter;
  private readonly ISessionProvider mySessionProvider;
  private readonly IScope myScope;
  private readonly ISettingsStore mySettingsStore;
  private readonly INewLogger myNewLogger;
  private readonly IVersionLabel myVersionLabel;
  private readonly IStartupHandler myStartupHandler;
  private readonly ICurrentProvider myCurrentProvider;
  private readonly ICacheReset myCacheReset;
  private readonly IInitializable myInitializable;
  private readonly IElementRemoval myElementRemoval;
  private readonly IReleasable myReleasable;
  private readonly IBuilderFactory myBuilderFactory;
  private readonly ISaveDialog mySaveDialog;
  private readonly IApplyGate myApplyGate;
  private readonly IRevitCommandState myRevitCommandState;
  private readonly ICleanup myCleanup;
  private readonly ITranslator myTranslator;


  /// <summary>
  /// Both fields are set at the start of each run by SetApplicationData and are read by the later
  /// steps.
  /// </summary>
  private UIApplication myUiApplication;
  private Autodesk.Revit.DB.Document myActiveDocument;
  /// <summary>
  /// This field is static, so the log window of the last run outlives this instance; FinalizeApp
  /// stores it and the next run's CloseLastWindow closes it.
  /// </summary>
  private static Window ourView;

  public ResultingSurfaceFacade(IElementCollector fElementCollector,
    HighlightSettings fHighlightSettings,
    ITopElementCleaner fTopElementCleaner,
    IViewColorizer fViewColorizer,
    IUnitFormatter fUnitFormatter,
    ISessionProvider fSessionProvider,
    IScope fScope,
    ISettingsStore fSettingsStore,
    INewLogger fNewLogger,
    IVersionLabel fVersionLabel,
    IStartupHandler fStartupHandler,
    ICurrentProvider fCurrentProvider,
    ICacheReset fCacheReset,
    IInitializable fInitializable,
    IElementRemoval fElementRemoval,
    IReleasable fReleasable,
    IBuilderFactory fBuilderFactory,
    ISaveDialog fISaveDialog,
    IApplyGate fApplyGate,
    IRevitCommandState fRevitCommandState,
    ICleanup fCleanup,
    ITranslator fTranslator)
  {
    myElementCollector = fElementCollector;
    myHighlightSettings = fHighlightSettings;
    myTopElementCleaner = fTopElementCleaner;
    myViewColorizer = fViewColorizer;
    myUnitFormatter = fUnitFormatter;
    mySessionProvider = fSessionProvider;
    myScope = fScope;
    mySettingsStore = fSettingsStore;
    myNewLogger = fNewLogger;
    myVersionLabel = fVersionLabel;
    myStartupHandler = fStartupHandler;
    myCurrentProvider = fCurrentProvider;
    myCacheReset = fCacheReset;
    myInitializable = fInitializable;
    myElementRemoval = fElementRemoval;
    myReleasable = fReleasable;
    myBuilderFactory = fBuilderFactory;
    mySaveDialog = fISaveDialog;
    myApplyGate = fApplyGate;
    myRevitCommandState = fRevitCommandState;
    myCleanup = fCleanup;
    myTranslator = fTranslator;
  }

  /// <summary>
  /// Interactive entry point. Any exception is logged and the license run is cancelled, and
  /// FinalizeApp runs in every case, including after the early returns inside the run.
  /// </summary>
  public void CreateResultingSurfaceModeless(UIApplication uiApplication)
  {
    try
    {
      // The old window is closed before initialization, because the logger opens a new one later
      // in the run.
      CloseLastWindow();
      InitializeApplicationData(uiApplication);
      CreateResultingSurfaceModeless();
    }
    catch (Exception)
    {
      myNewLogger.AppendLog("Возникло необработанное исключение. Работа плагина прервана.");
      LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(uiApplication, Assembly.GetExecutingAssembly().Location);
    }
    finally
    {
      FinalizeApp();
    }
  }

  private void CloseLastWindow()
  {
    if(ourView == null)
      return;
    
    // The window may belong to another thread's dispatcher; in that case Invoke runs Close on that
    // thread and waits for it to finish.
    if (ourView.Dispatcher.CheckAccess()) 
    {
      ourView?.Close();
    }
    else
    {
      ourView.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(ourView.Close));
    }
  }

  private void FinalizeApp()
  {
    // A full collection followed by waiting for finalizers ensures that pending finalizers have
    // finished before the temp directory is deleted.
    GC.Collect();
    GC.WaitForPendingFinalizers();
    RemoveTempFiles();
    myNewLogger.StopTimer();
    // The logger's view is taken before Close so the next run can close that window.
    ourView = myNewLogger.GetView();
    myNewLogger.Close();
  }


  private void RemoveTempFiles()
  {
    // The label is used as the temp directory path. A missing directory is skipped, and an
    // existing one is deleted with all its contents.
    string tempDirectory = myVersionLabel.GetLabel();
    if (!Directory.Exists(tempDirectory))
    {
      return;
    }
    Directory.Delete(tempDirectory, true);
  }
  
  private void CreateResultingSurfaceModeless()
  {
    // The highlight window is shown first. An empty selection or an unsuccessful builder result
    // cancels the license run and returns before the log window opens.
    ApplyHighlightSettings();
    SurfaceSelection resultingSurfaceCreation = CreateEntities();
    if (!resultingSurfaceCreation.HasElements())
    {
      LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(myUiApplication, Assembly.GetExecutingAssembly().Location);
      return;
    }

    SelectionResult actionResult = CreateResultSurface(resultingSurfaceCreation);
    if (!actionResult.IsSucceed)
    {
      LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(myUiApplication, Assembly.GetExecutingAssembly().Location);
      return;
    }

    MakeResultSurfaceModelessWhenDebug();

    CreateResultingSurfaceModeless(resultingSurfaceCreation, actionResult);
  }

  private void MakeResultSurfaceModelessWhenDebug()
  {
    mySaveDialog.Show(myActiveDocument);
  }

  private void CreateResultingSurfaceModeless(SurfaceSelection fResultingSurfaceCreation, SelectionResult fActionResult)
  {
    // Run is paired with Finish at the end; if a step throws, Finish is skipped and the exception
    // reaches the public entry point.
    LicenseManager.EnvLicenseManagerProvider.GetInstance().Run(myUiApplication, Assembly.GetExecutingAssembly().Location);
    
    EnvStep filterStep = StartNewFilterStep(fResultingSurfaceCreation);
    // The count is logged before filtering, so it is the number of selected elements, not the
    // number kept.
    LogElementsCount(fResultingSurfaceCreation);
    UpdateResultProject(fResultingSurfaceCreation, fActionResult);
    myNewLogger.FinishStep(filterStep);
    // This runs after the filter step is finished, whether or not the surface was built.
    UpdateWithoutFilterProjectIfNecessary();

    LicenseManager.EnvLicenseManagerProvider.GetInstance().Finish(myUiApplication, Assembly.GetExecutingAssembly().Location);
  }

  private void UpdateResultProject(SurfaceSelection fResultingSurfaceCreation, SelectionResult fActionResult)
  {
    // Filtering replaces the selection's elements and bounds. When no elements remain, or when
    // IsOnlyCheck is true, the surface is not built and no settings are saved.
    FilterElements(fResultingSurfaceCreation);
    if (!fResultingSurfaceCreation.HasElements())
      return;
    if (IsOnlyCheck())
      return;
    UpdateResultingSurface(fResultingSurfaceCreation, fActionResult);
  }

  /// <summary>
  /// Builds the surface's elements inside the key-interception scope; the settings are saved into the document
  /// when the build gave any element.
  /// </summary>
  private void UpdateResultingSurface(SurfaceSelection fResultingSurfaceCreation, SelectionResult fActionResult)
  {
    // End sits in finally so the scope is closed even when collecting elements or saving throws.
    myScope.Begin();
    try
    {
      if (IsNeedToBeInternalServersConnexionCheck(fResultingSurfaceCreation, fActionResult))
        SaveSettings(fResultingSurfaceCreation.GetSettings());
    }
    finally
    {
      myScope.End();
    }
  }

  /// <summary>
  /// A changed start phase is set ready and the installed tool is started again.
  /// </summary>
  private void UpdateWithoutFilterProjectIfNecessary()
  {
    ResetChangedPhase();
  }

  /// <summary>
  /// The version flags of the running host, read before the services start.
  /// </summary>
  private void PrepareActiveDocument()
  {
    RunCommand(myUiApplication);
  }

  private SelectionResult CreateResultSurface(SurfaceSelection fResultingSurfaceCreation)
  {
    return CreateBuilder(fResultingSurfaceCreation).GetSurfaceContext(myUiApplication);
  }

  private ISurfaceBuilder CreateBuilder(SurfaceSelection fResultingSurfaceCreation)
  {
    return myBuilderFactory.CreateBuilder(fResultingSurfaceCreation);
  }

  private bool IsOnlyCheck()
  {
    // InitializeViewServices calls Release on the same object earlier in each run, before this
    // check.
    return myReleasable.IsReleased();
  }

  private void LogElementsCount(SurfaceSelection fResultingSurfaceCreation)
  {
    myNewLogger.AppendLog(string.Format(ResourceStrings.Get(81267702), fResultingSurfaceCreation.GetElements().Count));
  }

  private void InitializeApplicationData(UIApplication fUIApplication)
  {
    // Order matters here: SetApplicationData fills the fields that the next three calls read.
    SetApplicationData(fUIApplication);
    SetCurrentTolerance(fUIApplication);
    PrepareActiveDocument();
    InitializeViewServices();
  }

  private void SetCurrentTolerance(UIApplication fUIApplication)
  {
    // These are static globals, so they affect every reader of GlobalTolerance and not only this
    // run; the host minimum line length comes from the application's short curve tolerance.
    GlobalTolerance.Value = 1e-10;
    GlobalTolerance.MinLineLength = 1e-10;
    GlobalTolerance.Flag = false;
    GlobalTolerance.RevitMinLineLength = fUIApplication.Application.ShortCurveTolerance;
  }

  private void FilterElements(SurfaceSelection fResultingSurfaceCreation)
  {
    IList<Element> filteredElements = FilterElementsWithVeryBigSizes(fResultingSurfaceCreation.GetElements());
    // Logging must come before AssignElements, because it reads the unfiltered list that the
    // selection still holds.
    LogRemovedElements(fResultingSurfaceCreation, filteredElements);
    fResultingSurfaceCreation.AssignElements(filteredElements);
    fResultingSurfaceCreation.UpdateBounds();
  }

  private void LogRemovedElements(SurfaceSelection fResultingSurfaceCreation, IList<Element> fFilteredElements)
  {
    List<ElementId> allElementIds = fResultingSurfaceCreation.GetElements().Select(fElement => fElement.Id).ToList();
    List<ElementId> keptElementIds = fFilteredElements.Select(fElement => fElement.Id).ToList();
    myNewLogger.AppendLog(string.Format(ResourceStrings.Get(81267247), fFilteredElements.Count));
    // Ids are compared as a set difference: selected 1, 2, 3 with kept 1, 3 logs 2 as removed. The
    // kept count is always logged, but the removed list only when it is non-empty.
    List<ElementId> removedElementIds = allElementIds.Except(keptElementIds).ToList();
    if (!CollectionChecks.HasAny(removedElementIds))
    {
      return;
    }
    List<string> removedElementTexts = removedElementIds.Select(fElementId => fElementId.ToString()).ToList();
    string removedElementsText = string.Join(ResourceStrings.Get(81267208), removedElementTexts);
    myNewLogger.AppendLog(ResourceStrings.Get(81267203) + removedElementsText);
  }

  public void OnStartUp(UIControlledApplication uiControlledApplication, bool isCodeCalled)
  {
    // The translator is initialized first. The startup handler runs only when isCodeCalled is
    // true, and the phase is set to Initial before the services are reset.
    InitializeTranslator();
    if (isCodeCalled)
    {
      HandleStartup(uiControlledApplication);
    }
    SetInitialPhase();
    InitializeServices();
  }

  private void InitializeTranslator()
  {
    myTranslator.Initialize();
  }

  private void RunCommand(UIApplication fUiApplication)
  {
    myRevitCommandState.Run(fUiApplication);
  }

  private void InitializeServices()
  {
    myInitializable.Initialize();
    myElementRemoval.Clear();
    myApplyGate.Reset();
    myCleanup.Cleanup();
  }

  public void OnShutDown()
  {
  }

  /// <summary>
  /// Entry point without interface: the highlight window, session provider, builder and save dialog
  /// are skipped, and a successful result is passed in. On exception only a log line is written,
  /// without cancelling the license run.
  /// </summary>
  public void CreateResultingSurfaceWithoutInterface(UIApplication uiApplication)
  {
    try
    {
      CloseLastWindow();
      InitializeApplicationData(uiApplication);
      SurfaceSelection resultingSurfaceCreation = SelectResultingSurfaceWithoutInterface();
      CreateResultingSurfaceModeless(resultingSurfaceCreation,
        SelectionResult.Success());
    }
    catch (Exception)
    {
      myNewLogger.AppendLog("Возникло необработанное исключение. Работа плагина прервана.");
    }
    finally
    {
      FinalizeApp();
    }
  }

  private SurfaceSelection SelectResultingSurfaceWithoutInterface()
  {
    // Settings come from the document, and the creation mode derived from the marked element
    // replaces the stored one.
    SlopeConnectionSettings resultSurfaceHost = mySettingsStore.Load(myUiApplication.ActiveUIDocument.Document);
    IList<ElementId> linkElementIds = GetLinkElementIds(myActiveDocument);
    ElementId resultElementId = GetResultElementId(myActiveDocument);
    Model.CreationMode elementCreationMode = GetCreationMode(resultElementId);
    resultSurfaceHost.CreationMode = elementCreationMode;

    return new SurfaceSelection(myUiApplication, resultSurfaceHost, linkElementIds, resultElementId,
      true);
  }

  private Model.CreationMode GetCreationMode(ElementId fResultSurfaceElementId)
  {
    // No marked element gives IgnoreExisting. An element whose instance comments are missing or
    // lack "НА." gives ConnectToExisting, and one containing it gives ModifyExisting.
    if (fResultSurfaceElementId.Equals(ElementId.InvalidElementId))
    {
      return Model.CreationMode.IgnoreExisting;
    }
    string classificationCode = myActiveDocument.GetElement(fResultSurfaceElementId).get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?.AsString();
    if (classificationCode?.Contains("НА.") != true)
    {
      return Model.CreationMode.ConnectToExisting;
    }
    return Model.CreationMode.ModifyExisting;
  }

  private ElementId GetResultElementId(Autodesk.Revit.DB.Document fDocument)
  {
    // Takes the first non-type element whose instance comments contain "НА."; if several match,
    // collector order decides, and if none match the result is InvalidElementId.
    return new FilteredElementCollector(myActiveDocument).WhereElementIsNotElementType().FirstOrDefault(fE => fE.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?.AsString()?.Contains("НА.") == true)?.Id ?? ElementId.InvalidElementId;
  }

  private IList<ElementId> GetLinkElementIds(Autodesk.Revit.DB.Document fDocument)
  {
    // Collects every non-type element whose instance comments contain "НС."; elements without the
    // parameter or its value are skipped by the null checks.
    return new FilteredElementCollector(myActiveDocument).WhereElementIsNotElementType()
      .Where(fE => fE.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?.AsString()?.Contains("НС.") == true)
      .Select(fE => fE.Id).ToList();
  }

  private void ResetChangedPhase()
  {
    // Only the Changed phase is handled: it is set to Ready before the installed tool is launched.
    if (!myCurrentProvider.GetActive().Equals(StartupPhase.Changed))
    {
      return;
    }
    myCurrentProvider.SetActive(StartupPhase.Ready);
    myCacheReset.LaunchInstalledTool();
  }

  private void SetInitialPhase()
  {
    myCurrentProvider.SetActive(StartupPhase.Initial);
  }

  private void HandleStartup(UIControlledApplication uiControlledApplication)
  {
    myStartupHandler.OnStartup(uiControlledApplication);
  }

  private SurfaceSelection CreateEntities()
  {
    return mySessionProvider.GetSession(myUiApplication);
  }

  private EnvStep StartNewFilterStep(SurfaceSelection fResultingSurfaceCreation)
  {
    myNewLogger.InitAndShow(myUiApplication, "Создание поверхности", 3);
    // The filter step size is 6 for IgnoreExisting and 7 for the other creation modes.
    int additionBarsCount = fResultingSurfaceCreation.GetSettings().CreationMode.Equals(Model.CreationMode.IgnoreExisting) ? 6 : 7;
    return myNewLogger.StartNewStep("Фильтрация моделей", additionBarsCount, null);
  }

  private bool IsNeedToBeInternalServersConnexionCheck(SurfaceSelection fResultingSurfaceCreation, SelectionResult fActionResult)
  {
    // Returns true when the collector yields at least one element; an empty result leaves the
    // settings unsaved.
    return myElementCollector.CollectElements(fResultingSurfaceCreation, fActionResult).Any();
  }

  private void SaveSettings(SlopeConnectionSettings fSettings)
  {
    // Document changes need a started transaction, and Dispose in finally runs even when saving or
    // committing throws.
    Transaction transaction = new Transaction(myActiveDocument);
    try
    {
      transaction.Start("Обновление дополнений сборки для поверхности");
      mySettingsStore.SaveProvider(myActiveDocument, fSettings);
      transaction.Commit();
    }
    finally
    {
      transaction.Dispose();
    }
  }

  private void ApplyHighlightSettings()
  {
    myHighlightSettings.ShowWindow(myUiApplication);
  }

  private IList<Element> FilterElementsWithVeryBigSizes(IList<Autodesk.Revit.DB.Element> fElementsMarkedAsWrongDuplicates)
  {
    // Works on ids: the cleaner returns the ids to keep, and each one is looked up again in the
    // active document.
    List<ElementId> elementsIds = fElementsMarkedAsWrongDuplicates.Select(fElement => fElement.Id).ToList();
    var elementIds = myTopElementCleaner.Clean(myActiveDocument, elementsIds).ToList();
    return elementIds.Select(myActiveDocument.GetElement).ToList();
  }

  private void InitializeViewServices()
  {
    myViewColorizer.Initialize(myUiApplication);
    myUnitFormatter.SetUnits(myActiveDocument.GetUnits());
    myReleasable.Release();
  }

  private void SetApplicationData(UIApplication fUIApplication)
  {
    myUiApplication = fUIApplication;
    myActiveDocument = fUIApplication.ActiveUIDocument.Document;
    // Reading the static property touches the EnvTextBox type, so its static initialization has
    // run by this point.
    _ = EnvironmentTextBox.EnvTextBox.UnitTypeProperty;
  }
}
