/*
 * Runs an interactive curve drawing session in a Revit document and returns the drawn curves.
 * Start calls Init to bind the document, views, input hooks and change events; GetAllCurve then
 * seeds curves from a modal, drives MainCycle and, on accept, saves in one transaction, and
 * Start's finally block undoes Init's wiring. MainCycle reads the mode held by _curveTypeSelector
 * and runs one handler per pass. Key, mouse and timer callbacks, as well as public calls such as
 * StopDrawing, change that mode and call _workflow.Start. Handlers share _references,
 * _modifyingCurves and the pending offset fields, so each pass hands selection state to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data;
using CurveDrawerNS.Entities.SelectionProviderNS;
using CurveDrawerNS.Misc;
using CurveDrawerNS.PublicClassesNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveDrawerSelectionProvider : ICurveDrawerSelectionProvider
{
  private readonly IGeometryAssigner _geometryAssigner;
  private readonly ICurveTypeSelector _curveTypeSelector;
  private readonly IWorkflow _workflow;
  private readonly ICurveTypeSetter _curveTypeSetter;
  private readonly IPluginHost _pluginHost;
  private readonly IViewProjector _viewProjector;
  private readonly ICurveResolver _curveResolver;
  private readonly IReferenceValidator _referenceValidator;
  private readonly IElementReferenceManager _elementReferenceManager;
  private readonly IReferenceModifier _referenceModifier;
  private readonly IConnectorHost _connectorHost;
  private readonly IPointMapper _pointMapper;
  private readonly SessionManager2 _sessionManager;
  private readonly IReferenceExecutor _referenceExecutor;
  private readonly ElementFilterFactory _selectionFilterFactory;
  private readonly IElementEvaluator _elementEvaluator;
  private readonly MarkCleanup _markCleanup;
  private readonly IViewNavigator _viewNavigator;
  private readonly IToolConfigurator _toolConfigurator;
  private readonly CurveModifierType _curveModifier;
  private readonly IDirectShapeManager _directShapeManager;
  private readonly IPointConverter _pointConverter;
  private readonly IToolController _toolController;
  private readonly ILocalizedStrings _localizedStrings;
  private readonly MouseHookService _mouseHookService;
  private readonly IReferenceAligner _referenceAligner;
  private readonly DialogHostType _dialogHost;
  private readonly IReferenceHandler _referenceHandler;
  private readonly ICurveProjector _curveProjector;
  private readonly IReferenceSelector _referenceSelector;
  private readonly IDocumentSetup _documentSetup;
  private readonly IViewIterator _viewIterator;
  private readonly IActionQueue _actionQueue;
  private readonly ChangeNotifier _changeNotifier;
  private readonly ICurveEventRegistry _curveEventRegistry;
  private readonly IDrawingContextServer _drawingContextServer;
  private readonly ICurveSource _curveSource;
  private readonly IElementProcessor _elementProcessor;
  private readonly IViewActivator _viewActivator;
  private readonly IDirectContextVisualiser _directContextVisualiser;
  private Autodesk.Revit.UI.UIApplication _uiApplication;
  private Document _document;
  /// <summary>
  /// Curves the user currently has picked. MainTypeInter resets it to an empty list, and
  /// CurveSelectionType replaces it with what _elementReferenceManager.Configure returns. Handlers
  /// call ToList on it, so a draw or selection pass must have run before them.
  /// </summary>
  private IList<Reference> _references;
  /// <summary>
  /// Curves extracted from the filtered DirectShapes after the loop. Init sets it to an empty list,
  /// and Start returns it in CurveDrawingResult.
  /// </summary>
  private List<Curve> _drawingCurvesCache;
  /// <summary>
  /// Offset and options read during a selection pass, which ModifySelectedCurveType passes to
  /// _curveModifier. They are written only when a pending offset exists, so older values stay until
  /// they are replaced.
  /// </summary>
  private double? _lineScatterLength;
  private CurveModifyOptions _lineScatterLineType;
  /// <summary>
  /// Selection to offer again on the next selection pass. Each modify handler copies _references
  /// here, and CurveSelectionType passes it as previousReferences to Configure before emptying it.
  /// </summary>
  private IList<Reference> _modifyingCurves;
  /// <summary>
  /// First arrow key still pressed when the last selection pass ended; MoveByArrowType hands it to
  /// _referenceHandler.
  /// </summary>
  private ArrowKey _arrowKey;
  /// <summary>
  /// Set by StopInfo. While it is false, the hold poll re-enables the reference manager and stops.
  /// </summary>
  private bool _isMouseHoldActive;
  /// <summary>
  /// May be null. Every reader falls back through ?. and ??, and InitDrawer stores whatever it is
  /// given.
  /// </summary>
  internal CurveDrawerManagerOptions Options;
  private AlignmentToolsController _alignmentToolsController;
  private UIDocument _uiDocument;

  /// <summary>
  /// GetAsyncKeyState sets the high bit (0x8000) of its result while the key is down at the moment
  /// of the call, independent of the message queue.
  /// </summary>
  [DllImport("user32.dll", EntryPoint = "GetAsyncKeyState")]
  private static extern short GetAsyncKeyState(int virtualKey);

  /// <summary>
  /// Control point sequences handed in and read back by the alignment tools. SetAlignmentToolsData
  /// replaces the list instance instead of copying it.
  /// </summary>
  internal List<ControlPointData> AlignmentControlPoints = new List<ControlPointData>();
  /// <summary>
  /// Modes for which MainCyclePerformer first checks the active view's work plane through
  /// SetWorkPlaneType. Other modes are dispatched unchanged.
  /// </summary>
  private readonly IList<ModifyMode> _directShapeUpdateActions = new List<ModifyMode>
  {
      ModifyMode.Modify,
      ModifyMode.DrawCurve,
      ModifyMode.MoveByArrow,
      ModifyMode.ModifyByControlPoint,
      ModifyMode.MoveByPressedMouse
  };
  /// <summary>
  /// Virtual-key code for GetAsyncKeyState. Code 1 is the left mouse button, so IsKeyDown reports
  /// whether that button is held.
  /// </summary>
  private int KeyDownCheckType = 1;

  /// <summary>
  /// Only stores the collaborators. No document, view or hook is bound until Start calls Init.
  /// </summary>
  public CurveDrawerSelectionProvider(IGeometryAssigner geometryAssigner,
      ICurveTypeSelector curveTypeSelector,
      IWorkflow workflow,
      ICurveTypeSetter curveTypeSetter,
      IPluginHost pluginHost,
      IViewProjector viewProjector,
      ICurveResolver curveResolver,
      IReferenceValidator referenceValidator,
      IElementReferenceManager elementReferenceManager,
      IReferenceModifier referenceModifier,
      IConnectorHost connectorHost,
      IPointMapper pointMapper,
      SessionManager2 sessionManager,
      IReferenceExecutor referenceExecutor,
      ElementFilterFactory selectionFilterFactory,
      IElementEvaluator elementEvaluator,
      MarkCleanup markCleanup,
      IViewNavigator viewNavigator,
      IToolConfigurator toolConfigurator,
      CurveModifierType curveModifier,
      IDirectShapeManager directShapeManager,
      IPointConverter pointConverter,
      IToolController toolController,
      ILocalizedStrings localizedStrings,
      MouseHookService mouseHookService,
      IReferenceAligner referenceAligner,
      DialogHostType dialogHost,
      IReferenceHandler referenceHandler,
      ICurveProjector curveProjector,
      IReferenceSelector referenceSelector,
      IDocumentSetup documentSetup,
      IViewIterator viewIterator,
      IActionQueue actionQueue,
      ChangeNotifier changeNotifier,
      ICurveEventRegistry curveEventRegistry,
      IDrawingContextServer drawingContextServer,
      ICurveSource curveSource,
      IElementProcessor elementProcessor,
      IViewActivator viewActivator,
      IDirectContextVisualiser directContextVisualiser)
  {
    _geometryAssigner = geometryAssigner;
    _curveTypeSelector = curveTypeSelector;
    _workflow = workflow;
    _curveTypeSetter = curveTypeSetter;
    _pluginHost = pluginHost;
    _viewProjector = viewProjector;
    _curveResolver = curveResolver;
    _referenceValidator = referenceValidator;
    _elementReferenceManager = elementReferenceManager;
    _referenceModifier = referenceModifier;
    _connectorHost = connectorHost;
    _pointMapper = pointMapper;
    _sessionManager = sessionManager;
    _referenceExecutor = referenceExecutor;
    _selectionFilterFactory = selectionFilterFactory;
    _elementEvaluator = elementEvaluator;
    _markCleanup = markCleanup;
    _viewNavigator = viewNavigator;
    _toolConfigurator = toolConfigurator;
    _curveModifier = curveModifier;
    _directShapeManager = directShapeManager;
    _pointConverter = pointConverter;
    _toolController = toolController;
    _localizedStrings = localizedStrings;
    _mouseHookService = mouseHookService;
    _referenceAligner = referenceAligner;
    _dialogHost = dialogHost;
    _referenceHandler = referenceHandler;
    _curveProjector = curveProjector;
    _referenceSelector = referenceSelector;
    _documentSetup = documentSetup;
    _viewIterator = viewIterator;
    _actionQueue = actionQueue;
    _curveEventRegistry = curveEventRegistry;
    _drawingContextServer = drawingContextServer;
    _curveSource = curveSource;
    _elementProcessor = elementProcessor;
    _viewActivator = viewActivator;
    _directContextVisualiser = directContextVisualiser;
    _changeNotifier = changeNotifier;
  }

  /// <summary>
  /// Keeps the options of the drawer and gives the option bar the view model of their plugin for
  /// the active document.
  /// </summary>
  public void InitDrawer(Autodesk.Revit.UI.UIApplication uiApp, CurveDrawerManagerOptions? options = null)
  {
    // Options is kept for InitDrawMethodTypes and ReactOnAccept. With null options the host is
    // configured for Plugin.Ultimate, and a missing active document is passed on as null.
    Options = options;
    _pluginHost.Configure(uiApp.ActiveUIDocument?.Document, options?.Plugin ?? Plugin.Ultimate);
  }

  public void AlignmentToolsUndo()
  {
    // With no controller the result falls back to (false, false), and it is still published.
    var result =
        _alignmentToolsController?.NavigatePrevious() ?? (false, false);
    // Configure(null, Plugin.Ultimate) returns the host's view model. The result is raised only
    // when that model is an AlignmentPanelViewModel; otherwise nothing is published.
    var enabledButtonsPublisher =
        _pluginHost?.Configure(null, Plugin.Ultimate);
    if (enabledButtonsPublisher is AlignmentPanelViewModel publisher)
      publisher.RaiseCommandExecuted(result);
  }

  public void AlignmentToolsRedo()
  {
    // Same steps as AlignmentToolsUndo, but moving forward through the controller's history.
    var result =
        _alignmentToolsController?.NavigateNext() ?? (false, false);
    var enabledButtonsPublisher =
        _pluginHost?.Configure(null, Plugin.Ultimate);
    if (enabledButtonsPublisher is AlignmentPanelViewModel publisher)
      publisher.RaiseCommandExecuted(result);
  }


  /// <summary>
  /// Runs one full drawing session and returns the exit type together with the curves collected
  /// after the loop. The finally block runs when Init or the loop throws too, so teardown of hooks,
  /// tools, strings and change handlers is attempted on every exit.
  /// </summary>
  public CurveDrawingResult Start(Autodesk.Revit.UI.UIApplication uiApplication, IList<Curve> curvesFormModal, Plane workPlane)
  {
    try
    {
      Init(uiApplication);
      // The work plane and the session are set on the controller before the loop starts; with no
      // controller both calls are skipped.
      _alignmentToolsController?.SetWorkPlane(workPlane);

      _alignmentToolsController?.InitializeSession();
      var exitType = GetAllCurve(curvesFormModal, workPlane);
      return new CurveDrawingResult(exitType, _drawingCurvesCache);
    }
    finally
    {
      // Teardown roughly mirrors Init. The mouse hook, tool, strings and view callbacks wired
      // there are released here, and transaction changes are scheduled once more for publishing.
      _mouseHookService.Release();
      _mouseHookService.Deactivate();
      _toolController.Cancel();
      _localizedStrings.Notify(new Action<string>(_pluginHost.Configure));
      _localizedStrings.Clear();
      _localizedStrings.Notify();
      _viewIterator.VisitViews(new Action<View>(NavWindowsActiveViewChanged));
      _viewIterator.VisitViews(new Action<View>(_viewActivator.On));
      _viewIterator.Detach();
      _actionQueue.Schedule(PublishTransactionChanges);
      // Removes the same four handlers MainInit added, keeping each Add paired with a Remove
      // across sessions.
      DisposeEvents();
      _alignmentToolsController?.Shutdown();
      _pointMapper.StopTracking();
      _drawingContextServer.Render();
    }
  }

  private void Init(Autodesk.Revit.UI.UIApplication uiApplication)
  {
    // _uiApplication, _uiDocument and _document are set first because the rest of the session
    // reads them. ActiveUIDocument is dereferenced without a null check, so an active document is
    // required.
    _uiApplication = uiApplication;
    _uiDocument = uiApplication.ActiveUIDocument;

    _viewActivator.Activate(uiApplication.ActiveUIDocument);
    _curveSource.LoadCurves(uiApplication);
    _document = uiApplication.ActiveUIDocument.Document;
    _pointMapper.MapPoint(uiApplication.ActiveUIDocument);

    _mouseHookService.MakePointInfoProducer(uiApplication.MainWindowHandle.ToInt64());
    _mouseHookService.Reset();
    _toolController.End();

    _localizedStrings.Load(new Action<string>(_pluginHost.Configure));
    _localizedStrings.Load();
    _localizedStrings.Reset();
    // Fresh lists each session, so references and curves from an earlier Start are not carried
    // into this one.
    _modifyingCurves = new List<Reference>();
    _drawingCurvesCache = new List<Curve>();

    // Sets the starting mode and curve type. It runs before the view callbacks below are wired to
    // NavWindowsActiveViewChanged, which applies SetWorkPlane.
    InitDrawMethodTypes();
    _viewIterator.ForEachView(_uiApplication);
    _viewIterator.ForEachView(new Action<View>(_viewActivator.On));
    _viewIterator.ForEachView(new Action<View>(NavWindowsActiveViewChanged));
    _actionQueue.Enqueue(PublishTransactionChanges);
    _drawingContextServer.Render(_uiApplication);
    _elementProcessor.Process(uiApplication);
    // Subscribes the publish methods to _changeNotifier; DisposeEvents removes exactly these.
    MainInit();
    _directContextVisualiser.Visualise(_uiApplication);
  }

  private void MainInit()
  {
    _changeNotifier.AddCurvesChangedHandler(PublishCurveAdded);
    _changeNotifier.AddElementsRemovedHandler(PublishCurveRemoving);
    _changeNotifier.AddCurvesChangedHandler(PublishCurvesChanged);
    _changeNotifier.AddCurvesChangedHandler(PublishCurveChanged);
  }

  private void DisposeEvents()
  {
    _changeNotifier.RemoveCurvesChangedHandler(PublishCurveAdded);
    _changeNotifier.RemoveElementsRemovedHandler(PublishCurveRemoving);
    _changeNotifier.RemoveCurvesChangedHandler(PublishCurvesChanged);
    _changeNotifier.RemoveCurvesChangedHandler(PublishCurveChanged);
  }

  /// <summary>
  /// Tells the plugin host whether any drawing curve is loaded, once PreparingData has created the
  /// modal's curves.
  /// </summary>
  private void SelectionProvider_DataContextChanged1()
  {
    var drawingCurve = _curveSource.LoadCurves();
    _pluginHost.Configure(drawingCurve.Any());
  }

  private void PublishCurveChanged(IList<Curve> drawingCurve)
  {
    PreviewCurveChanged?.Invoke(drawingCurve);
  }

  private void PublishCurvesChanged(IList<CurvesChangedArgs> args)
  {
    CurvesChanged?.Invoke(args);
  }

  private void PublishCurveRemoving(IList<EnvCurveElement> envCurveElements)
  {
    CurveRemoving?.Invoke(envCurveElements);
  }

  private void PublishCurveAdded(IList<EnvCurveElement> envCurveElements)
  {
    CurveAdded?.Invoke(envCurveElements);
  }

  private void PublishTransactionChanges()
  {
    TransactionCommittedRollbacked?.Invoke();
  }

  /// <summary>
  /// Runs for each view visited by _viewIterator. Switching to SetWorkPlane and restarting the
  /// workflow makes the next loop pass check the work plane of the newly active view.
  /// </summary>
  private void NavWindowsActiveViewChanged(View view)
  {
    _curveTypeSelector.Apply(ModifyMode.SetWorkPlane);
    _workflow.Start();
  }

  /// <summary>
  /// Turns a session into an exit type. The configurator count is captured first so that a cancel
  /// can roll back to it. Any exception inside becomes Cancel, and _connectorHost.Attach runs on
  /// every path.
  /// </summary>
  private ExitType GetAllCurve(IList<Curve> curvesFormModal, Plane workPlane)
  {
    var state = _toolConfigurator.GetCount();
    try
    {
      UpdateDirectShapes();
      InitializeCurveDrawerUI();

      // Seed curves and the work plane mark are created only when IsInEditSketchMode reports true.
      if (IsNotInEditSketchMode())
      {
        PreparingData(curvesFormModal, workPlane);
      }

      var userDidNotCancel = MainCycle();

      // Curves are read from the shapes before SaveDataToRevitIfNotCanceled deletes the filtered
      // shapes, so the cache still holds them for the result.
      CollectDrawingCurves();

      // The mode is checked again after the loop. When it now reports false, the session ends as
      // UndoRedo before the cancel or accept paths, and nothing is saved or rolled back.
      var undoRedo = IsNotInEditSketchMode();
      if (undoRedo)
      {
        return ExitType.UndoRedo;
      }

      // A cancel restores the state captured at entry: the active view is saved, the configurator
      // is reset to the captured count, and then the view is restored.
      if (!userDidNotCancel)
      {
        _viewNavigator.Save(_uiApplication.ActiveUIDocument);
        _toolConfigurator.Configure(state);
        _viewNavigator.Restore();
        return ExitType.Cancel;
      }

      SaveDataToRevitIfNotCanceled();
      return ExitType.Accept;
    }
    catch
    {
      return ExitType.Cancel;
    }
    finally
    {
      _connectorHost.Attach();
    }
  }

  private void InitializeCurveDrawerUI()
  {
    _pointConverter.ConvertPoint(_uiApplication.ActiveUIDocument);
  }

  private void UpdateDirectShapes()
  {
    _directShapeManager.UpdateShape(_document);
  }

  /// <summary>
  /// Mark cleanup, deletion of the filtered shapes and element processing share one transaction and
  /// commit together. An exception before Commit leaves the transaction to be rolled back when it
  /// is disposed.
  /// </summary>
  private void SaveDataToRevitIfNotCanceled()
  {
    using (var transaction = new Transaction(_document))
    {
      transaction.Start(StringCache.Get(1629211690));
      CleanupMarks();
      SelectCurveInUi();
      ProcessElements();
      transaction.Commit();
    }
  }

  private void ProcessElements()
  {
    _elementProcessor.Process();
  }

  private bool IsNotInEditSketchMode()
  {
    return !IsInEditSketchMode();
  }

  private void CleanupMarks()
  {
    _markCleanup.OnPurifyTransactionExecuted(_document);
  }

  /// <summary>
  /// Deletes every DirectShape that passes the factory's filter. It needs the transaction opened by
  /// SaveDataToRevitIfNotCanceled, and returns early on an empty set instead of calling Delete.
  /// </summary>
  private void SelectCurveInUi()
  {
    var filter = _selectionFilterFactory.CreateFilter();
    var ids = new FilteredElementCollector(_document)
      .OfClass(typeof(DirectShape))
      .WherePasses(filter)
      .ToElementIds();
    if (!ids.Any())
    {
      return;
    }
    _document.Delete(ids);
  }

  private void CollectDrawingCurves()
  {
    var filter = _selectionFilterFactory.CreateFilter();
    _drawingCurvesCache = new FilteredElementCollector(_document)
      .OfClass(typeof(DirectShape))
      .WherePasses(filter)
      .SelectMany<Element, Curve>(GetConvertedTypeOfCurve)
      .ToList();
  }

  /// <summary>
  /// Returns the curves in one shape's geometry. Two halves of one ellipse, or of one arc, become a
  /// single full curve; other sets come back as they are. Fewer than two curves, or mixed kinds,
  /// skip merging.
  /// </summary>
  private IList<Curve> GetConvertedTypeOfCurve(Element element)
  {
    var curves =
      element.get_Geometry(new Options()).OfType<Curve>().ToList();
    if (curves.Count < 2)
      return curves;
    if (curves.All(c => c is Ellipse))
      return HandleEllipses(curves);
    if (curves.All(c => c is Arc))
      return HandleArcs(curves);
    return curves;
  }

  private IList<Curve> HandleEllipses(List<Curve> curves)
  {
    var ellipses = curves.OfType<Ellipse>().ToList();
    if (ellipses.Count != 2)
      return curves;

    var ellipse1 = ellipses[0];
    var ellipse2 = ellipses[1];

    // Merges only when each half starts where the other ends, within 0.00001 units. For example,
    // halves running A to B and B to A qualify, while A to B and A to B do not, because the first
    // half's start is compared with the second half's end.
    if (ellipse1.GetEndPoint(0).DistanceTo(ellipse2.GetEndPoint(1)) >= 0.00001 ||
        ellipse1.GetEndPoint(1).DistanceTo(ellipse2.GetEndPoint(0)) >= 0.00001)
      return curves;

    try
    {
      // The full ellipse reuses the first half's center, radii and axes over the parameter range 0
      // to 2π. If Revit rejects it, the two halves are returned unchanged.
      var curve = Ellipse.CreateCurve(ellipse1.Center, ellipse1.RadiusX, ellipse1.RadiusY, ellipse1.XDirection, ellipse1.YDirection, 0, 2 * Math.PI);
      return new List<Curve> { curve };
    }
    catch
    {
      return curves;
    }
  }


  private IList<Curve> HandleArcs(List<Curve> curves)
  {
    var arcs = curves.OfType<Arc>().ToList();
    if (arcs.Count != 2)
      return curves;

    var arc1 = arcs[0];
    var arc2 = arcs[1];

    // Same closure test as for ellipses: each arc must start where the other ends, within 0.00001
    // units.
    if (arc1.GetEndPoint(0).DistanceTo(arc2.GetEndPoint(1)) >= 0.00001 ||
        arc1.GetEndPoint(1).DistanceTo(arc2.GetEndPoint(0)) >= 0.00001)
      return curves;

    try
    {
      // The full circle takes the first arc's center, radius and axes over 0 to 2π; on failure the
      // two arcs are kept.
      var curve = Arc.Create(arc1.Center, arc1.Radius, 0, 2 * Math.PI, arc1.XDirection, arc1.YDirection);
      return new List<Curve> { curve };
    }
    catch
    {
      return curves;
    }
  }


  /// <summary>
  /// Repeats MainCyclePerformer until a pass returns true, which only Close and unhandled modes do.
  /// IsEditorActive then decides: false means cancel; otherwise ReactOnAccept picks accept, close,
  /// or a return to selection that keeps the loop running.
  /// </summary>
  private bool MainCycle()
  {
    while (true)
    {
      var curveDrawing = MainCyclePerformer();
      if (curveDrawing)
      {
        var accepted = _pluginHost.IsEditorActive();
        // Point selection is cleared on every exit from a pass, whether or not it was accepted.
        _pluginHost.ClearPointSelection();
        if (!accepted)
        {
          return false;
        }

        var reactionAfterAccept = ReactOnAccept();
        switch (reactionAfterAccept)
        {
          case ElementResult.Accept:
            return true;
          case ElementResult.Close:
            return false;
          case ElementResult.CurveSelection:
            _curveTypeSelector.Apply(ModifyMode.CurveSelection);
            break;
          default:
            // Any result other than the three handled ones ends the loop with an exception, which
            // GetAllCurve turns into Cancel.
            throw new ArgumentOutOfRangeException();
        }
      }
    }
  }

  /// <summary>
  /// LineScatter and AlignmentTools accept at once. Any other plugin, including null Options, has
  /// the filtered DirectShapes evaluated to decide.
  /// </summary>
  private ElementResult ReactOnAccept()
  {
    var withoutSelection = (Options?.Plugin.Equals(Plugin.LineScatter) ?? false) ||
      (Options?.Plugin.Equals(Plugin.AlignmentTools) ?? false);
    if (withoutSelection)
    {
      return ElementResult.Accept;
    }
    var filter = _selectionFilterFactory.CreateFilter();
    var elements = new FilteredElementCollector(_document)
      .OfClass(typeof(DirectShape))
      .WherePasses(filter)
      .ToList();
    return _elementEvaluator.Evaluate(_document, elements);
  }

  /// <summary>
  /// One pass of the loop. A draw-type mode may first be swapped for CurveSelection when the active
  /// view fails the work plane check. The context menu is then rebuilt for the mode and its handler
  /// runs. Handlers return false to keep looping.
  /// </summary>
  private bool MainCyclePerformer()
  {
    if (IsInDrawType(_curveTypeSelector.GetModifyMode()))
    {
      _curveTypeSelector.Apply(SetWorkPlaneType(_curveTypeSelector.GetModifyMode(), _uiDocument.ActiveGraphicalView));
    }
    // Read again, because the work plane check above may have changed the mode.
    var commandMedType = _curveTypeSelector.GetModifyMode();
    SwitchContexMenu(commandMedType);
    switch (commandMedType)
    {
      case ModifyMode.CurveSelection:
        return CurveSelectionType();
      case ModifyMode.DrawCurve:
        return MainTypeInter();
      case ModifyMode.Close:
        return true;
      case ModifyMode.Modify:
        return ModifySelectionType();
      case ModifyMode.UndoLast:
        return UndoLastType();
      case ModifyMode.RedoLast:
        return RedoLastType();
      case ModifyMode.ModifySelectedCurve:
        return ModifySelectedCurveType();
      case ModifyMode.ModifyByControlPoint:
        return ModifyWithoutCommandType();
      case ModifyMode.MoveByArrow:
        return MoveByArrowType();
      case ModifyMode.MoveByPressedMouse:
        return MoveByPressedMouse();
      case ModifyMode.SetWorkPlane:
        return SetWorkPlaneType();
      default:
        return true;
    }
  }

  /// <summary>
  /// Resets the mode to CurveSelection. Only for a view that is not suitable does it set up the
  /// work plane and move back to the previous view. The mode returned by the overload is discarded,
  /// since CurveSelection is already applied.
  /// </summary>
  private bool SetWorkPlaneType()
  {
    _curveTypeSelector.Apply(ModifyMode.CurveSelection);
    var currentActiveView = _uiDocument.ActiveGraphicalView;
    var isSuitableView = _viewProjector.IsSuitableView(currentActiveView);
    if (isSuitableView)
      return false;
    SetWorkPlaneType(_curveTypeSelector.GetModifyMode(), currentActiveView);
    return false;
  }

  /// <summary>
  /// Returns nnType unchanged when Project4 accepts the view. Otherwise the document is set up, the
  /// active view is switched back to the iterator's previous view between ForEachView(false) and
  /// ForEachView(true), and CurveSelection is returned.
  /// </summary>
  private ModifyMode SetWorkPlaneType(ModifyMode nnType, View viewForWorkPlane)
  {
    var needSwitch = _viewProjector.Project4(viewForWorkPlane);
    if (needSwitch)
      return nnType;
    ReplacementWorkPlane();
    _viewIterator.ForEachView(false);
    _uiDocument.ActiveView = _viewIterator.GetPreviousView();
    _viewIterator.ForEachView(true);
    return ModifyMode.CurveSelection;
  }

  private void ReplacementWorkPlane()
  {
    _documentSetup.Setup(_document);
  }

  private bool IsInDrawType(ModifyMode nn)
  {
    var result = _directShapeUpdateActions.Contains(nn);
    return result;
  }

  /// <summary>
  /// This and the modify handlers below reset the mode to CurveSelection before acting, so the next
  /// pass returns to selection. Each copies _references into _modifyingCurves so that pass can
  /// offer the same selection again.
  /// </summary>
  private bool MoveByPressedMouse()
  {
    _curveTypeSelector.Apply(ModifyMode.CurveSelection);
    _referenceSelector.SelectReferences(_uiApplication, _references);
    _modifyingCurves = _references.ToList();
    return false;
  }

  private bool MoveByArrowType()
  {
    _curveTypeSelector.Apply(ModifyMode.CurveSelection);
    // Moves using the key captured at the end of the previous selection pass.
    _referenceHandler.HandleReferences(_uiApplication, _references, _arrowKey);
    _modifyingCurves = _references.ToList();
    return false;
  }

  private void SwitchContexMenu(object parameter)
  {
    var uc = _dialogHost.CreateControl(parameter);
    _pluginHost.Configure(uc);
  }

  /// <summary>
  /// Control point edit. The camera sample and draw options are read before aligning. The mode is
  /// reset only if it is still ModifyByControlPoint afterwards, so a mode set during the call is
  /// kept.
  /// </summary>
  private bool ModifyWithoutCommandType()
  {
    var xyzCamera = _elementReferenceManager.GetSample();
    var drawOptions = _elementReferenceManager.GetDrawOptions();
    _modifyingCurves = _references.ToList();
    _referenceAligner.AlignReferences(_uiApplication, _references, xyzCamera, drawOptions);

    if (_curveTypeSelector.GetModifyMode().Equals(ModifyMode.ModifyByControlPoint))
    {
      _curveTypeSelector.Apply(ModifyMode.CurveSelection);
    }
    return false;
  }

  private bool ModifySelectedCurveType()
  {
    // Uses only the first selected reference, or null when there is none. The offset and options
    // are those stored when the selection pass saw a pending offset.
    _curveModifier.UpdateDirectShape(_document, _references.FirstOrDefault(),
      _lineScatterLength, _lineScatterLineType);
    _curveTypeSelector.Apply(ModifyMode.CurveSelection);
    _modifyingCurves = _references.ToList();
    return false;
  }

  /// <summary>
  /// Redo and undo go through the tool configurator without copying the selection. The next
  /// selection pass therefore starts from the empty list CurveSelectionType left in
  /// _modifyingCurves.
  /// </summary>
  private bool RedoLastType()
  {
    _curveTypeSelector.Apply(ModifyMode.CurveSelection);
    _toolConfigurator.Prepare(_document);
    return false;
  }

  private bool UndoLastType()
  {
    _curveTypeSelector.Apply(ModifyMode.CurveSelection);
    _toolConfigurator.Configure(_document);
    return false;
  }

  /// <summary>
  /// Keeps modifying while the mode stays Modify, rebuilding the context menu on each round. The
  /// loop ends only when the mode changes, through the modify call or a callback such as
  /// StopDrawing.
  /// </summary>
  private bool ModifySelectionType()
  {
    while (_curveTypeSelector.GetModifyMode().Equals(ModifyMode.Modify))
    {
      SwitchContexMenu(_curveTypeSelector.GetModifyMode());
      _referenceModifier.ModifyReferences(_references, _curveTypeSelector.GetModifyType());
    }

    return false;
  }

  /// <summary>
  /// Starts with no references and applies the chosen curve type on each round while the mode stays
  /// DrawCurve. Once the mode changes, the parameterless SetCurveType is called.
  /// </summary>
  private bool MainTypeInter()
  {
    _references = new List<Reference>();
    while (_curveTypeSelector.GetModifyMode().Equals(ModifyMode.DrawCurve))
      _curveTypeSetter.SetCurveType(_curveTypeSelector.CurveType);
    _curveTypeSetter.SetCurveType();
    return false;
  }

  /// <summary>
  /// A selection pass. Delete and arrow key sessions and the mouse hook are wired and registered
  /// with _referenceExecutor, the previous selection is offered again, and a pending offset
  /// switches the mode to ModifySelectedCurve. The finally block unwires all of it and captures the
  /// arrow key for MoveByArrowType.
  /// </summary>
  private bool CurveSelectionType()
  {
    _pluginHost.Configure(ModifyType.Selection);

    // The Delete key leads to ModifyByArrow, which sets Modify with ModifyType.Delete.
    var deleteKeys = new InputSession(new List<ArrowKey> { ArrowKey.Delete }, _uiApplication.MainWindowHandle.ToInt64());
    deleteKeys.Attach(ModifyByArrow);
    _referenceExecutor.Execute(new Action(deleteKeys.End));
    _referenceExecutor.Execute(new Action<bool>(deleteKeys.SetEnabled));
    deleteKeys.Begin();
    deleteKeys.Attach();
    // Cleared before the arrow session starts; the finally block sets it again from that session's
    // pressed keys.
    _arrowKey = ArrowKey.None;

    var arrowKeys = new InputSession(CurveExtensions2.GetArrowKeys(), _uiApplication.MainWindowHandle.ToInt64());
    arrowKeys.Attach(ModifySelectionType2);
    _referenceExecutor.Execute(new Action(arrowKeys.End));
    _referenceExecutor.Execute(new Action<bool>(arrowKeys.SetEnabled));
    arrowKeys.Begin();
    arrowKeys.Attach();

    _mouseHookService.Reset();
    _referenceExecutor.Execute(new Action(_mouseHookService.Release));
    _referenceExecutor.Execute(new Action<bool>(_mouseHookService.Update));

    try
    {
      // Exceptions from the selection are swallowed: the pass still runs its cleanup, returns
      // false, and the loop continues in the current mode.
      try
      {
        _connectorHost.Attach(false);
        // The previous selection is taken before _modifyingCurves is emptied. If the next handler
        // does not copy the selection back, the following selection pass starts with nothing.
        var previousReferences = _modifyingCurves;
        _modifyingCurves = new List<Reference>();
        _localizedStrings.Reset();
        _referenceExecutor.Execute(new Action(_localizedStrings.Clear));
        _referenceExecutor.Execute(new Action<bool>(_localizedStrings.Load));
        // StopInfo runs when the executor completes, which starts the mouse hold poll.
        _referenceExecutor.OnComplete(StopInfo);

        // The new selection replaces _references, and the handlers of the next pass act on it.
        _references = _elementReferenceManager.Configure(previousReferences, true);

        // A value here means an offset was requested. It is stored along with the modify options,
        // and the mode is switched so that the next pass runs ModifySelectedCurveType.
        var ddd = _elementReferenceManager.GetPendingOffset();
        if (ddd.HasValue)
        {
          _curveTypeSelector.Apply(ModifyMode.ModifySelectedCurve);
          _lineScatterLength = ddd;
          _lineScatterLineType = _elementReferenceManager.GetCurveModifyOptions();
        }
      }
      catch
      {
      }
    }
    finally
    {
      _mouseHookService.Release();
      _mouseHookService.PointChanged -= new Action<System.Drawing.Point>(UpdateToolTipDataContext);
      _referenceExecutor.ExecuteAsync(new Action(_mouseHookService.Release));
      _referenceExecutor.ExecuteAsync(new Action<bool>(_mouseHookService.Update));
      _localizedStrings.Clear();
      _referenceExecutor.ExecuteAsync(new Action(_localizedStrings.Clear));
      _referenceExecutor.ExecuteAsync(new Action<bool>(_localizedStrings.Load));
      deleteKeys.End();
      deleteKeys.Detach();
      _referenceExecutor.ExecuteAsync(new Action(deleteKeys.End));
      _referenceExecutor.ExecuteAsync(new Action<bool>(deleteKeys.SetEnabled));
      deleteKeys.Detach(ModifyByArrow);
      // The first key still reported as pressed, or the enum's default value when none is, is kept
      // for MoveByArrowType.
      _arrowKey = arrowKeys.GetPressedKeys().FirstOrDefault();
      arrowKeys.End();
      arrowKeys.Detach();
      _referenceExecutor.ExecuteAsync(new Action(arrowKeys.End));
      _referenceExecutor.ExecuteAsync(new Action<bool>(arrowKeys.SetEnabled));
      arrowKeys.Detach(ModifySelectionType2);
      _referenceExecutor.OnCancel(StopInfo);
      _connectorHost.Attach(true);
      _elementReferenceManager.Configure(true);
    }

    return false;
  }

  /// <summary>
  /// Starts polling the held mouse button. The manager is turned off, the hold flag is set, and a
  /// one-shot 50 ms timer fires OnHoldTimerElapsed on a thread-pool thread.
  /// </summary>
  private void StopInfo()
  {
    _elementReferenceManager.Configure(false);
    _isMouseHoldActive = true;
    var t = new System.Timers.Timer();
    t.AutoReset = false;
    t.Interval = 50;
    var e = new System.Timers.ElapsedEventHandler(OnHoldTimerElapsed);
    t.Elapsed += e;
    t.Start();
  }

  private void OnHoldTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
  {
    // Type 0 and the current cursor position become the reference point for the move check.
    UpdateToolTipDataContext(sender, e, 0, System.Windows.Forms.Cursor.Position);
  }

  /// <summary>
  /// Polls every 50 ms while the left button stays down. Type 7, a released button or a cleared
  /// hold flag re-enable the manager and stop. Type 6, or a cursor that has moved more than 30
  /// pixels from pos, switches to MoveByPressedMouse and restarts the workflow. Otherwise a new
  /// one-shot timer repeats the check.
  /// </summary>
  private void UpdateToolTipDataContext(object sender, System.Timers.ElapsedEventArgs e, int type, System.Drawing.Point pos)
  {
    if (type == 7)
    {
      _elementReferenceManager.Configure(true);
      return;
    }
    if (!IsKeyDown())
    {
      _elementReferenceManager.Configure(true); return;
    }
    if (!_isMouseHoldActive)
    {
      _elementReferenceManager.Configure(true); return;
    }
    {
      if (type == 6 || ModalInits(System.Windows.Forms.Cursor.Position, pos))
      {
        _curveTypeSelector.Apply(ModifyMode.MoveByPressedMouse);
        _workflow.Start();
        return;
      }

      // Each round creates a new timer that carries the same type and pos, so the distance is
      // measured from where the hold began, not from the previous tick.
      var t = new System.Timers.Timer();
      t.AutoReset = false;
      t.Interval = 50;
      var e2 = new System.Timers.ElapsedEventHandler((s, x) => UpdateToolTipDataContext(s, x, type, pos));
      t.Elapsed += e2;
      t.Start();
    }
  }
  /// <summary>
  /// True when the straight-line distance between the points exceeds distance. From (0,0), the
  /// point (18,24) is exactly 30 away and gives false; (21,24) is about 31.9 away and gives true.
  /// </summary>
  static bool ModalInits(System.Drawing.Point newPos, System.Drawing.Point oldPos, double distance = 30)
  {
    double pow(System.Drawing.Point aa, System.Drawing.Point bb) => Math.Sqrt(Math.Pow(aa.X - bb.X, 2) + Math.Pow(aa.Y - bb.Y, 2));
    return pow(newPos, oldPos) > distance;
  }

  /// <summary>
  /// Switches to MoveByPressedMouse when the cursor is near a selected curve. The screen point is
  /// converted to a model point, and both the point and the curves are projected onto the active
  /// view's plane. Returns without change when nothing is selected or the point cannot be
  /// converted.
  /// </summary>
  private void UpdateToolTipDataContext(System.Drawing.Point pos)
  {
    var refences = _referenceExecutor.GetReferences();
    if (refences is null || !refences.Any())
    {
      return;
    }
    var intersectionPoint = _pointConverter.ConvertPoint(pos);
    if (intersectionPoint is null)
    {
      return;
    }
    var viewPlane = _uiApplication.ActiveUIDocument.ActiveGraphicalView;
    var ddd = Plane.CreateByNormalAndOrigin(viewPlane.ViewDirection, viewPlane.Origin);
    var geo = new CurvePlanarizer.PlaneFrame(ddd).ProjectToPlane(intersectionPoint);
    var curves = refences.Select(_directShapeManager.FindCurve).ToList();
    var cws = _curveProjector.ProjectCurves(curves, ddd).Where(c => c != null).ToList();
    // Tolerance of 30 pixels in model units. With 0.01 units per pixel it is 0.3: a curve whose
    // nearest point is 0.25 away counts, and one 0.4 away is skipped.
    var k = _pointMapper.GetModelUnitsPerPixel() * 30;

    foreach (var curve in cws)
    {
      // A curve that fails to project is skipped, and the search continues with the next one.
      try
      {
        var p = curve.Project(geo).XYZPoint;
        var currentDistance = p.DistanceTo(geo);

        // The distance check applies only when k holds a double; otherwise the first curve that
        // projects counts as a hit.
        if (k is double k1 && (currentDistance > k1) )
          continue;

        _curveTypeSelector.Apply(ModifyMode.MoveByPressedMouse);
        _workflow.Start();
        return;

      }
      catch { }
    }

  }

  /// <summary>
  /// Arrow key callback: asks the loop to run MoveByArrowType on its next pass.
  /// </summary>
  private void ModifySelectionType2()
  {
    _curveTypeSelector.Apply(ModifyMode.MoveByArrow);
    _workflow.Start();
  }
  /// <summary>
  /// Delete key callback: sets Modify with ModifyType.Delete, so ModifySelectionType carries out
  /// the deletion.
  /// </summary>
  private void ModifyByArrow()
  {
    _curveTypeSelector.Apply(ModifyMode.Modify);
    _curveTypeSelector.Apply(ModifyType.Delete);
    _workflow.Start();
  }

  /// <summary>
  /// Seeds the session. The cursor plane, the modal curves and the work plane mark are made in
  /// separate transactions, which Assimilate merges into one undo entry. Afterwards the host is
  /// told whether curves exist, and the configurator is completed.
  /// </summary>
  private void PreparingData(IList<Curve> modalLineToSketchPlaneCurves, Plane plane)
  {
    using (var TransactionGroup = new TransactionGroup(_document))
    {
      TransactionGroup.Start("CurveDrawer_Provider");
      CoursorCoordinate(_uiApplication.ActiveUIDocument.ActiveGraphicalView, plane);
      SetDataFromLineModal(modalLineToSketchPlaneCurves);
      CreationWorkPlaneFromModal();
      TransactionGroup.Assimilate();
    }
    SelectionProvider_DataContextChanged1();
    _toolConfigurator.Complete();
  }

  private void CreationWorkPlaneFromModal()
  {
    using (var transaction2 = new Transaction(_document))
    {
      transaction2.Start("CurveDrawer_Provider_CreatePlane");
      _markCleanup.CreateMark(_document);
      transaction2.Commit();
    }
  }

  /// <summary>
  /// Projects each modal curve with Project7 and creates one direct shape element per result in a
  /// single transaction. Nulls are dropped, and an empty input or an all-null result opens no
  /// transaction.
  /// </summary>
  private void SetDataFromLineModal(IList<Curve> modalLineToSketchPlaneCurves)
  {
    if (!modalLineToSketchPlaneCurves.Any())
      return;
    var fixedCurves = modalLineToSketchPlaneCurves
      .Select(GetModifiedCurve)
      .Where(c => c != null)
      .ToList();
    if (!ListHelper.HasItems(fixedCurves))
      return;
    using (var transaction = new Transaction(_document))
    {
      transaction.Start("CurveDrawer_Provider_SetEnvCurveDrawManager");
      foreach (var curve in fixedCurves)
      {
        _directShapeManager.CreateElement(curve);
      }
      transaction.Commit();
    }
  }

  /// <summary>
  /// Projects the given plane for the active view inside its own transaction, which PreparingData's
  /// group then absorbs.
  /// </summary>
  private void CoursorCoordinate(View view, Plane plane)
  {
    using (var transaction = new Transaction(_document))
    {
      transaction.Start(StringCache.Get(1629213403));
      _viewProjector.Project3(view, plane);
      transaction.Commit();
    }
  }

  private Curve GetModifiedCurve(Curve curve)
  {
    return _viewProjector.Project7(curve);
  }

  /// <summary>
  /// Picks the starting mode and curve type. AlignmentTools with sequences starts drawing inscribed
  /// curves; AlignmentTools without them starts in selection with no curve type; any other plugin,
  /// or null Options, draws lines. The host then receives the curve type, and the connector is
  /// detached from and reattached to the document.
  /// </summary>
  private void InitDrawMethodTypes()
  {
    var isAlignmentTools =
        Options?.Plugin.Equals(Plugin.AlignmentTools) ?? false;
    if (isAlignmentTools)
    {
      var configuredForSequences =
          Options?.AddSequencesManagerInitialState ?? false;
      if (configuredForSequences)
      {
        _curveTypeSelector.Apply(ModifyMode.DrawCurve);
        _curveTypeSelector.CurveType = EnvCurveType.InscribedCurve;
      }
      else
      {
        _curveTypeSelector.Apply(ModifyMode.CurveSelection);
        _curveTypeSelector.CurveType = EnvCurveType.Undefined;
      }
    }
    else
    {
      _curveTypeSelector.Apply(ModifyMode.DrawCurve);
      _curveTypeSelector.CurveType = EnvCurveType.Line;
    }
    _pluginHost?.Configure(_curveTypeSelector.CurveType);
    _connectorHost?.Detach(_uiDocument);
    _connectorHost?.Attach(true);
  }

  /// <summary>
  /// Marks the pick as cancelled and sets Close, so the next loop pass returns true and MainCycle
  /// checks IsEditorActive.
  /// </summary>
  public void StopDrawing()
  {
    _curveTypeSelector.Apply(PickStatus.Cancelled);
    _curveTypeSelector.Apply(ModifyMode.Close);
    _workflow.Start();
  }

  /// <summary>
  /// Queues an undo pass, which UndoLastType runs through the tool configurator.
  /// </summary>
  public void UndoLast()
  {
    _curveTypeSelector.Apply(ModifyMode.UndoLast);
    _workflow.Start();
  }

  public void RedoLast()
  {
    _curveTypeSelector.Apply(ModifyMode.RedoLast);
    _workflow.Start();
  }

  private void PublishSelectionChanged(IList<EnvCurveElement> envCurveElements)
  {
    SelectionChanged?.Invoke(envCurveElements);
  }

  /// <summary>
  /// Forwards the callbacks in a different order: redo and undo come first and the insert action
  /// third, while the three number accessors keep their order.
  /// </summary>
  public void SetUndoRedoActions(Action insertInUndoRedoStack, Action redo, Action undo,
                                 Func<int> getNumber,
                                 Action<int> setNumber,
                                 Func<int> getNumber1,
                                 Func<int> getNumber2
                                 )
  {
    _toolConfigurator.Configure(redo, undo, insertInUndoRedoStack, getNumber, setNumber, getNumber1, getNumber2);
  }

  /// <summary>
  /// Reads _uiApplication, which only Init sets, so a call made before Start fails on null.
  /// GetAllCurve uses it both before seeding and after the loop.
  /// </summary>
  public bool IsInEditSketchMode()
  {
    var result =
        _markCleanup.OnCommitOrUndo(_uiApplication.ActiveUIDocument.Document);
    return result;
  }

  public event Action TransactionCommittedRollbacked;

  public void StopAfterFinish()
  {
    _connectorHost.Refresh();
  }

  /// <summary>
  /// Returns the instance the session itself uses, so callers act on live state.
  /// </summary>
  public IDirectShapeManager GetCurveCreator()
  {
    return _directShapeManager;
  }

  public IReferenceExecutor GetPreviewQueue()
  {
    return _referenceExecutor;
  }

  public IPluginHost GetStatusReporter()
  {
    return _pluginHost;
  }

  public AlignmentToolsController GetAlignmentToolsHost()
  {
    return _alignmentToolsController;
  }
  public event Action<IList<Curve>> PreviewCurveChanged;

  public event Action<IList<EnvCurveElement>> CurveAdded;

  public event Action<IList<EnvCurveElement>> CurveRemoving;

  public event Action<IList<CurvesChangedArgs>> CurvesChanged;

  public event Action<IList<EnvCurveElement>> SelectionChanged;
  /// <summary>
  /// True while the key in KeyDownCheckType is physically down, judged by the high bit of
  /// GetAsyncKeyState.
  /// </summary>
  private bool IsKeyDown()
  {
    return (GetAsyncKeyState(KeyDownCheckType) & 0x8000) != 0;
  }

  /// <summary>
  /// A null list is stored as an empty one.
  /// </summary>
  public void SetAlignmentToolsData(List<ControlPointData> alignmentToolsControlPointDataSequences)
  {
    AlignmentControlPoints = alignmentToolsControlPointDataSequences ?? new List<ControlPointData>();
  }

  /// <summary>
  /// Falls back to a new empty list if the field has been set to null elsewhere.
  /// </summary>
  public List<ControlPointData> GetAlignmentToolsResult()
  {
    return AlignmentControlPoints ?? new List<ControlPointData>();
  }
}
