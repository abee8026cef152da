/*
 * Drives the add-in's lifecycle inside Revit by calling a large set of injected services in a
 * fixed order. At application startup, OnControlledStart registers updaters, prepares services and
 * hooks point selection to its event handler; OnControlledShutdown unregisters the updaters. For
 * each run of the tool, OnApplicationStart calls Initialise to set the services up against the
 * active document, refuses elements that sit in a group, and then runs the edit loop until the
 * edit check gives up. OnApplicationStartWith enters a given sketch edit mode directly instead.
 * Both entry points show a dialog on any exception and always end in Clear, which undoes the
 * Initialise setup. The one mutable field, _uiApplication, is set in Initialise and later read by
 * CanModify, Clear, OnApplicationStartWith and the licence cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InPlaceCutManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.PointsOutsideTheBoundaryMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ShortcutManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SynchronisationManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.EditTypePostMasterNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.RegistryManagerNS;
using UltimateTopographyEditTool.Entities.ThinLinesManager;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Add-in entry object; the host calls its On... methods, and every collaborator comes in through
/// the constructor.
/// </summary>
internal sealed class RevitEditApplication : IAddIn
{
    /// <summary>
    /// Collaborators injected through the constructor; being readonly, none of them changes after
    /// construction.
    /// </summary>
    private readonly IElementIdProvider2 _elementIdProvider;
    private readonly IToolCommandHandler2 _editCommandHandler;
    private readonly IElementChecker2 _editChecker;
    private readonly IToolContext _toolContext;
    private readonly IModeController _modeController;
    private readonly IToolCommandHandler _toolCommandHandler;
    private readonly IToleranceSettings _toleranceSettings;
    private readonly ISettingsStore _settingsStore;
    private readonly IUnitFormatter _unitFormatter;
    private readonly ITransactionRunner _transactionRunner;
    private readonly IToolOptionsHandler _toolOptionsHandler;
    private readonly IUpdaterStarter _updaterStarter;
    private readonly ITopographySource _topographySource;
    private readonly IPointsOutsideTheBoundaryMessage _pointsOutsideTheBoundaryMessage;
    private readonly IRegistryManager _registryManager;
    private readonly IStatusBar _statusBar;
    private readonly IThinLinesManager _thinLinesManager;
    private readonly IOverlayController _overlayController;
    private readonly IGeometryOperations _geometryOperations;
    private readonly IEdgeAcceptor _edgeAcceptor;
    private readonly IViewChangeManager _viewChangeManager;
    private readonly IElementListProvider _elementListProvider;
    private readonly ICurveLoopProcessor _curveLoopProcessor;
    private readonly IElementLinker4 _elementLinker;
    private readonly IUpdaterRegistrar _updaterRegistrar;
    private readonly IDocumentInitializer _documentInitializer;
    private readonly IProfileBuilder _profileBuilder;
    private readonly IElementEditor _elementEditor;
    private readonly IEditTypePostMaster _editTypePostMaster;
    private readonly IToolViewController _toolViewController;
    private readonly IPropertyApplier _propertyApplier;
    private readonly ISynchronisationManager _synchronisationManager;
    private readonly IActionRunner _actionRunner;
    private readonly IViewController _viewController;
    private readonly ILifecycleHandler _lifecycleHandler;
    private readonly IElementDeleter _elementDeleter;
    private readonly INameHolder _nameHolder;
    private readonly IPointPicker2 _pointPicker;
    private readonly IReferenceHandler _referenceHandler;
    private readonly IInitializable _initializable;
    private readonly IElementChecker _elementChecker;
    private readonly IApiAvailability _apiAvailability;
    private readonly IElementResolver _elementResolver;
    private readonly IElementCollector2 _elementCollector;
    private readonly IReferenceSource _referenceSource;
    private readonly IShortcutManager _shortcutManager;
    private readonly IInPlaceCutManager _inPlaceCutManager;
    private readonly IPolymeshBuilder _polymeshBuilder;
    private readonly IReferenceManager _referenceManager;
    private readonly IGeometryProvider _geometryProvider;
    private readonly IAppHost _appHost;
    private readonly IImageTypeProvider _imageTypeProvider;
    private readonly ISegmentManager _segmentManager;
    private readonly IOptionsHolder _optionsHolder;
    private readonly IInitializer2 _initializer;
    private readonly IDocumentHandler _documentHandler;
    private readonly IIdStore _idStore;
    private readonly IProfileEditor _profileEditor;
    private readonly BoundsProviderBase _boundsProvider;
    private readonly ISelectionHandler _selectionHandler;
    private readonly IPointSelectorEventHandler _pointSelectorEventHandler;
    private readonly IBoundingBoxProvider _boundingBoxProvider;
    private readonly ISolidBuilder _solidBuilder;
    private readonly ILocalizer _localizer;
    /// <summary>
    /// Set only by Initialise, so every method that reads it depends on an earlier Initialise call
    /// in the same session, including OnApplicationStartWith, which does not set it itself.
    /// </summary>
    private UIApplication _uiApplication;

    /// <summary>
    /// Stores each dependency as given, with no null checks, so a null argument only fails once the
    /// matching service is first used.
    /// </summary>
    public RevitEditApplication(IElementIdProvider2 elementIdProvider, IToolCommandHandler2 editCommandHandler, IElementChecker2 editChecker, IToolContext toolContext, IModeController modeController, IToolCommandHandler toolCommandHandler, IToleranceSettings toleranceSettings, ISettingsStore settingsStore, IUnitFormatter unitFormatter, ITransactionRunner transactionRunner, IToolOptionsHandler toolOptionsHandler, IUpdaterStarter updaterStarter, ITopographySource topographySource, IPointsOutsideTheBoundaryMessage pointsOutsideTheBoundaryMessage, IRegistryManager registryManager, IStatusBar statusBar, IThinLinesManager thinLinesManager, IOverlayController overlayController, IGeometryOperations geometryOperations, IEdgeAcceptor edgeAcceptor, IViewChangeManager viewChangeManager, IElementListProvider elementListProvider, ICurveLoopProcessor curveLoopProcessor, IElementLinker4 elementLinker, IUpdaterRegistrar updaterRegistrar, IDocumentInitializer documentInitializer, IProfileBuilder profileBuilder, IElementEditor elementEditor, IEditTypePostMaster editTypePostMaster, IToolViewController toolViewController, IPropertyApplier propertyApplier, ISynchronisationManager synchronisationManager, IActionRunner actionRunner, IViewController viewController, ILifecycleHandler lifecycleHandler, IElementDeleter elementDeleter, INameHolder nameHolder, IPointPicker2 pointPicker, IReferenceHandler referenceHandler, IInitializable initializable, IElementChecker elementChecker, IApiAvailability apiAvailability, IElementResolver elementResolver, IElementCollector2 elementCollector, IReferenceSource referenceSource, IShortcutManager shortcutManager, IInPlaceCutManager inPlaceCutManager, IPolymeshBuilder polymeshBuilder, IReferenceManager referenceManager, IGeometryProvider geometryProvider, ILocalizer localizer, IAppHost appHost, IImageTypeProvider imageTypeProvider, ISegmentManager segmentManager, IOptionsHolder optionsHolder, IInitializer2 initializer, IDocumentHandler documentHandler, IIdStore idStore, IProfileEditor profileEditor, BoundsProviderBase boundsProvider, ISelectionHandler selectionHandler, IPointSelectorEventHandler pointSelectorEventHandler, IBoundingBoxProvider boundingBoxProvider, ISolidBuilder solidBuilder)
    {
        _elementIdProvider = elementIdProvider;
        _editCommandHandler = editCommandHandler;
        _editChecker = editChecker;
        _toolContext = toolContext;
        _modeController = modeController;
        _toolCommandHandler = toolCommandHandler;
        _toleranceSettings = toleranceSettings;
        _settingsStore = settingsStore;
        _unitFormatter = unitFormatter;
        _transactionRunner = transactionRunner;
        _toolOptionsHandler = toolOptionsHandler;
        _updaterStarter = updaterStarter;
        _topographySource = topographySource;
        _pointsOutsideTheBoundaryMessage = pointsOutsideTheBoundaryMessage;
        _registryManager = registryManager;
        _statusBar = statusBar;
        _thinLinesManager = thinLinesManager;
        _overlayController = overlayController;
        _geometryOperations = geometryOperations;
        _edgeAcceptor = edgeAcceptor;
        _viewChangeManager = viewChangeManager;
        _elementListProvider = elementListProvider;
        _curveLoopProcessor = curveLoopProcessor;
        _elementLinker = elementLinker;
        _updaterRegistrar = updaterRegistrar;
        _documentInitializer = documentInitializer;
        _profileBuilder = profileBuilder;
        _elementEditor = elementEditor;
        _editTypePostMaster = editTypePostMaster;
        _toolViewController = toolViewController;
        _propertyApplier = propertyApplier;
        _synchronisationManager = synchronisationManager;
        _actionRunner = actionRunner;
        _viewController = viewController;
        _lifecycleHandler = lifecycleHandler;
        _elementDeleter = elementDeleter;
        _nameHolder = nameHolder;
        _pointPicker = pointPicker;
        _referenceHandler = referenceHandler;
        _initializable = initializable;
        _elementChecker = elementChecker;
        _apiAvailability = apiAvailability;
        _elementResolver = elementResolver;
        _elementCollector = elementCollector;
        _referenceSource = referenceSource;
        _shortcutManager = shortcutManager;
        _inPlaceCutManager = inPlaceCutManager;
        _polymeshBuilder = polymeshBuilder;
        _referenceManager = referenceManager;
        _geometryProvider = geometryProvider;
        _localizer = localizer;
        _appHost = appHost;
        _imageTypeProvider = imageTypeProvider;
        _segmentManager = segmentManager;
        _optionsHolder = optionsHolder;
        _initializer = initializer;
        _documentHandler = documentHandler;
        _idStore = idStore;
        _profileEditor = profileEditor;
        _boundsProvider = boundsProvider;
        _selectionHandler = selectionHandler;
        _pointSelectorEventHandler = pointSelectorEventHandler;
        _boundingBoxProvider = boundingBoxProvider;
        _solidBuilder = solidBuilder;
    }

    /// <summary>
    /// One run of the tool: setup, a group check on the active element, then the edit loop;
    /// whatever happens, teardown runs in finally.
    /// </summary>
    public void OnApplicationStart(UIApplication uiApplication)
    {
        try
        {
            // Must come first because it assigns _uiApplication, which CanModify reads on the next
            // step.
            Initialise(uiApplication);
            ElementId elementId = GetActiveElementId(uiApplication);
            // A false result stops the run quietly here, but the finally block still calls Clear,
            // so the setup from Initialise is still undone.
            if (!CanModify(elementId))
            {
                return;
            }

            // Blocks until the edit check in the loop returns false; exceptions thrown inside it
            // land in the catch below.
            RunEditLoop(uiApplication, elementId);
            return;
        }
        catch (Exception x)
        {
            // Error path: closes the tool's views and reopens the view whose name Common.Data
            // gives for the main transaction, before the error is reported.
            _viewController.CloseAllViews();
            _viewController.ShowViewByName(uiApplication.ActiveUIDocument.Document, UltimateTopographyEditTool.Common.Data.GetMainTransactionName());
            // The dialog shows the exception message as the main instruction and the stack trace
            // as the content.
            new TaskDialog(StringResolver.Lookup2(-1193634729))
            {
                MainInstruction = x.Message,
                MainContent = x.StackTrace,
                Id = StringResolver.Lookup2(-1193634773)
            }.Show();
            // Cancels the licence for this assembly's file location, using the UIApplication
            // stored by Initialise.
            LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(_uiApplication, Assembly.GetExecutingAssembly().Location);
            return;
        }
        finally
        {
            // Runs on success, on the early return and after an error, so the services are always
            // torn down.
            Clear();
        }
    }

    /// <summary>
    /// Returns true when there is no active element (InvalidElementId) or when the element's
    /// GroupId is InvalidElementId, meaning it is not in a group; otherwise shows a localised
    /// message and returns false.
    /// </summary>
    private bool CanModify(ElementId id)
    {
        if (id.Equals(ElementId.InvalidElementId))
        {
            return true;
        }

        if (_uiApplication.ActiveUIDocument.Document.GetElement(id).GroupId.Equals(ElementId.InvalidElementId))
        {
            return true;
        }

        TaskDialog.Show(
            StringResolver.Lookup2(-1193621214),
            _localizer.Translate2(MultiLangKey.MsgDoNotModifyElementInGroup));
        return false;
    }

    /// <summary>
    /// Starts the tool straight into a sketch edit mode, reusing the UIApplication stored by an
    /// earlier Initialise; teardown in finally is the same as for OnApplicationStart.
    /// </summary>
    public void OnApplicationStartWith(SketchEditMode sketchEditMode)
    {
        try
        {
            // Moves the updaters from idle to editing, the reverse of what Clear does on exit.
            SwitchToEditFeatures();
            // Passing an empty list clears the current selection in the active document.
            _uiApplication.ActiveUIDocument.Selection.SetElementIds(new List<ElementId>());
            _toolContext.ApplyState(sketchEditMode);
            _toolContext.ApplyState(ReferenceMatchMode.Restart);
            // EditSketch maps to MainMode.Start and EditType maps to MainMode.MainProperties; any
            // other value throws, and the catch below reports it.
            _toolContext.MainMode = GetMainMode(sketchEditMode);
            // Unlike RunEditLoop, this makes one call with null application, null element and
            // false, and it does not loop.
            _editChecker.TryEnableEdit(null, null, false);
            return;
        }
        catch (Exception x)
        {
            _viewController.CloseAllViews();
            new TaskDialog(StringResolver.Lookup2(-1193634729))
            {
                MainInstruction = x.Message,
                MainContent = x.StackTrace,
                Id = StringResolver.Lookup2(-1193634804)
            }.Show();
            return;
        }
        finally
        {
            Clear();
        }
    }

    private void SwitchToEditFeatures()
    {
        // Idle goes off before Editing goes on; Clear sets both flags back the other way.
        _updaterRegistrar.SetFeatureEnabled(FeatureType.Idle, false);
        _updaterRegistrar.SetFeatureEnabled(FeatureType.Editing, true);
    }

    /// <summary>
    /// Maps the two supported sketch modes to main modes and throws ArgumentOutOfRangeException for
    /// anything else.
    /// </summary>
    private MainMode GetMainMode(SketchEditMode sketchEditMode)
    {
        switch (sketchEditMode)
        {
        case SketchEditMode.EditSketch:
            return MainMode.Start;
        case SketchEditMode.EditType:
            return MainMode.MainProperties;
        default:
            throw new System.ArgumentOutOfRangeException(StringResolver.Lookup2(-1193634588), sketchEditMode, null);
        }
    }

    /// <summary>
    /// Teardown for both entry points; many calls undo a setup step in Initialise, for example
    /// Disable for the view change manager's Init and the idle/editing feature flags.
    /// </summary>
    private void Clear()
    {
        _initializer.Shutdown();
        _toolViewController.HideView();
        HideOverlay();
        // Initialise calls Mirror on the same geometry operations object; Rotate is the call made
        // here on exit.
        _geometryOperations.Rotate(_uiApplication);
        _viewChangeManager.Disable(_uiApplication);
        // Returns the updaters to their idle state, matching SwitchToEditFeatures in reverse.
        _updaterRegistrar.SetFeatureEnabled(FeatureType.Idle, true);
        _updaterRegistrar.SetFeatureEnabled(FeatureType.Editing, false);
        _lifecycleHandler.Shutdown();
        _segmentManager.Optimize();
        _settingsStore.ResetIndex();
        _documentHandler.Deactivate();
        // StartSelection and StopTracking run between Suspend and Resume, so they happen while the
        // app host is suspended.
        _appHost.Suspend();
        _selectionHandler.StartSelection();
        _initializer.StopTracking();
        _appHost.Resume();
    }

    /// <summary>
    /// Runs the edit command once, then keeps going until TryEnableEdit returns false, and then
    /// undoes through the command handler.
    /// </summary>
    private void RunEditLoop(UIApplication uiApplication, ElementId originalToposolidId)
    {
        _editCommandHandler.ExecuteCommand(uiApplication);
        // False only on the first pass; after any pass where TryEnableEdit returns true it becomes
        // true, so later calls can tell they are not the first run.
        var hasProcessedFirstRun = false;
        while (true)
        {
            // Every pass resets the tool context to its start state before the edit check, so each
            // new pass starts from the same settings.
            _toolContext.SetIniStackView(true);
            _toolContext.MainMode = MainMode.Start;
            _toolContext.ApplyState(ReferenceMatchMode.Ini);
            _toolContext.ApplyState(ToolStatus.ToposolidConnector);
            _toolContext.ApplyState(CommandId.DisplayConnectionArrowsForToposolidConnectors);

            // The only normal exit from the loop; an exception also ends it, but passes the Undo
            // by.
            if (!_editChecker.TryEnableEdit(uiApplication, originalToposolidId, hasProcessedFirstRun))
            {
                _editCommandHandler.Undo();
                return;
            }

            hasProcessedFirstRun = true;
        }
    }

    /// <summary>
    /// A null from the provider becomes InvalidElementId, which CanModify treats as "nothing to
    /// check".
    /// </summary>
    private ElementId GetActiveElementId(UIApplication uiApplication)
    {
        return _elementIdProvider.GetElementId(uiApplication) ?? ElementId.InvalidElementId;
    }

    private void HideOverlay()
    {
        _overlayController.HideOverlay();
    }

    /// <summary>
    /// Startup registration for the add-in; the language is set up first and the point selection
    /// callback is connected last.
    /// </summary>
    public void OnControlledStart(UIControlledApplication c)
    {
        _localizer.EstablishCurrentLanguage();
        // Registers both updater groups with the controlled application; OnControlledShutdown
        // unregisters the same two.
        RegisterUpdaters(c);
        InitialiseServices();
        CheckRegistryStatus();
        ResetOverlay();
        InitialiseSynchronisation(c);
        InitialiseApiAvailability(c);
        _boundsProvider.Initialise();
        _initializer.Initialize(c);
        // Hands the selection handler a two-point callback bound to the event handler's
        // HandlePointSelection overload that takes two XYZ values; Initialise calls the UIDocument
        // overload.
        _selectionHandler.OnSelected(new Action<XYZ, XYZ>(_pointSelectorEventHandler.HandlePointSelection));
    }

    private void InitialiseApiAvailability(UIControlledApplication c)
    {
        _apiAvailability.Init(c);
    }

    private void InitialiseSynchronisation(UIControlledApplication c)
    {
        _synchronisationManager.Init(c);
    }

    private void ResetOverlay()
    {
        _overlayController.HideOverlay();
    }

    /// <summary>
    /// Single setup or reset calls on the services that take no application argument, made once at
    /// startup in this order.
    /// </summary>
    private void InitialiseServices()
    {
        _pointsOutsideTheBoundaryMessage.Initialise();
        _documentInitializer.Prepare();
        _actionRunner.Run();
        _elementDeleter.DeleteAll();
        _initializable.Initialize();
        _elementChecker.Initialise();
        _elementResolver.Reset();
        _elementCollector.Initialise();
        _inPlaceCutManager.RegisterMessage();
        _solidBuilder.Reset();
    }

    private void RegisterUpdaters(UIControlledApplication c)
    {
        _updaterStarter.RegisterUpdaters(c);
        _updaterRegistrar.Register(c);
    }

    /// <summary>
    /// Undoes RegisterUpdaters in the same order: starter first, then registrar.
    /// </summary>
    public void OnControlledShutdown(UIControlledApplication c)
    {
        UnregisterUpdaters();
    }

    private void UnregisterUpdaters()
    {
        _updaterStarter.UnregisterUpdaters();
        _updaterRegistrar.Unregister();
    }

    /// <summary>
    /// Sets up every service against the active document for one run of the tool; each step reads
    /// the document or UIApplication passed in, and Clear undoes much of it later.
    /// </summary>
    private void Initialise(UIApplication uiApplication)
    {
        // The value is thrown away; reading this static property makes the runtime run the owning
        // type's static initialisation if it has not run yet.
        var _ = EnvironmentTextBox.EnvTextBox.UnitTypeProperty;
        // Stored before any other step so that later steps here, and later methods, can read
        // _uiApplication.
        _uiApplication = uiApplication;
        _initializer.StartTracking(uiApplication);
        _optionsHolder.Reset();
        _imageTypeProvider.Initialise();
        // The unit formatter takes the active document's unit settings, so values are formatted in
        // the project's units.
        _unitFormatter.SetUnits(uiApplication.ActiveUIDocument.Document.GetUnits());
        _elementListProvider.Initialize(uiApplication.ActiveUIDocument.Document);
        _toolContext.MainMode = MainMode.Start;
        _toolContext.ApplyState(ReferenceMatchMode.Ini);
        _toolCommandHandler.Run(uiApplication);
        // Scale is fixed at 1, and the smoothing factor is taken from the application's
        // ShortCurveTolerance.
        _toleranceSettings.SetScale(1d);
        _toleranceSettings.SetSmoothingFactor(uiApplication.Application.ShortCurveTolerance);
        _appHost.Attach(_uiApplication);
        // The app host receives seven view controller methods as callbacks for opening,
        // committing, refreshing and showing views, and for counting them.
        _appHost.Configure(
            _viewController.OpenView,
            _viewController.CommitView,
            _viewController.RefreshView,
            _viewController.GetCommittedCount,
            _viewController.ShowViewAt,
            _viewController.GetActiveViewIndex,
            _viewController.GetOpenedCount);
        _modeController.ResetMode();
        _settingsStore.LoadSettings(uiApplication);
        _transactionRunner.RunInDocument(uiApplication.ActiveUIDocument.Document);
        _toolOptionsHandler.LoadOptions(uiApplication);
        _toolContext.ApplyState(HighlightMode.HighlightNew);
        _toolContext.ApplyState(ElementFilter2.Toposolids);
        // The document is put into the tool context before the list of open views from the same
        // document is applied.
        _toolContext.Document = uiApplication.ActiveUIDocument.Document;
        _toolContext.ApplyState(GetOpenViews(uiApplication));
        _topographySource.Initialize(uiApplication.ActiveUIDocument.Document);
        _toolContext.ApplyState(0);
        // The overlay shown here is hidden again in Clear through HideOverlay.
        _overlayController.ShowOverlay();
        _geometryOperations.Mirror(uiApplication);
        _viewChangeManager.Init(uiApplication);
        _curveLoopProcessor.Reset();
        _elementLinker.Link();
        _profileBuilder.Initialise(uiApplication.ActiveUIDocument.Document);
        _elementEditor.Initialise(uiApplication);
        _editTypePostMaster.Init(uiApplication);
        _propertyApplier.Apply();
        _lifecycleHandler.Initialize(_uiApplication);
        _nameHolder.InitialiseLogPath();
        _pointPicker.PickPoint(uiApplication.ActiveUIDocument.Document);
        _referenceHandler.HandleDocument(uiApplication.ActiveUIDocument.Document);
        _toolContext.ApplyState(BoolFlag.Undefined);
        _referenceSource.Initialise(_uiApplication);
        _referenceManager.Initialise(_uiApplication);
        _geometryProvider.Initialise(_uiApplication);
        _documentHandler.Activate(_uiApplication.ActiveUIDocument);
        _idStore.LoadIds(uiApplication.ActiveUIDocument.Document);
        _boundingBoxProvider.Initialise(_uiApplication.ActiveUIDocument.Document);
        _selectionHandler.StartSelection(_uiApplication);
        _pointSelectorEventHandler.HandlePointSelection(_uiApplication.ActiveUIDocument);
    }

    /// <summary>
    /// Maps each open UI view to its element in the active document; OfType&lt;View&gt; drops any
    /// element that is null or not a View.
    /// </summary>
    private IList<View> GetOpenViews(UIApplication uiApplication)
    {
        return uiApplication.ActiveUIDocument.GetOpenUIViews().Select(x => x.ViewId)
            .Select(uiApplication.ActiveUIDocument.Document.GetElement).OfType<View>().ToList();
    }

    /// <summary>
    /// Returns at once when the registry status is true; otherwise it clears the status bar entry
    /// for the path the registry manager reports.
    /// </summary>
    private void CheckRegistryStatus()
    {
        if (_registryManager.GetStatus())
        {
            return;
        }

        var path = _registryManager.GetPath();
        _statusBar.ClearStatus(path);
    }
}
