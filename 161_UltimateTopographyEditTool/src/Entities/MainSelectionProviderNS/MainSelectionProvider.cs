/*
 * Drives one edit session of a topography element in Revit. Start captures the document on a first
 * run; StartTransactionGroup then wraps the session in one TransactionGroup, and StartMain
 * dispatches on the MainMode held in the shared ICurrentState until a tool ends the loop. Sessions
 * ending in RestartWithRooms, EditSketch or EditToposolidType commit the group and hand over to a
 * later step. Any other session has its reference geometry read, the group rolled back and undo
 * stepped to the initial mark, then is finalised outside the group. StartMode in that shared state
 * decides whether a run is a fresh start or a restart that reuses the document fields of the
 * earlier run.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using LicenseManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Transaction = Autodesk.Revit.DB.Transaction;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.AddLinesNS;
using UltimateTopographyEditTool.Entities.ChangeTopoElementTypeNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreasesExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSketchCurvesDefinesNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InPlaceCutManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.NotValidSketchCurvesMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.SlabShapeEditorFailedMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ProjectToleranceNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementCreationFinaliserNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.EditSketchNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS;
using UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsSelectionProviderNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.EditTypePostMasterNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Entities.MatchReferenceSurfaceNS;
using UltimateTopographyEditTool.Entities.PointsAdderNS;
using UltimateTopographyEditTool.Entities.SimplifyNS;
using UltimateTopographyEditTool.Entities.SlopePathNS;
using UltimateTopographyEditTool.Entities.SplitLineNS;
using UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.GetConnectedPointsPointsManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeSelectionProviderNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewSetterNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.MainSelectionProviderNS;

internal partial class MainSelectionProvider : IMainSelectionProvider
{
    /// <summary>
    /// Services this class drives. Most are the per-mode tools that StartSingleMainLoop dispatches
    /// to; the rest build the preview, appearance, creases, points and undo state during InitStart.
    /// </summary>
    private readonly IInterfaceManager _interfaceManager;
    private readonly IDirectShapeCreator _directShapeCreator;
    private ITopoManager _topoManager;
    private readonly ITopoElementMainFactory _topoMainElementFactory;
    private readonly IProjectTolerance _projectTolerance;
    private readonly IUndoRedoManager _undoRedoManager;
    private readonly ISketchPreviewCreator _sketchPreviewCreator;
    private readonly IToposolidFailurePreProcessor _toposolidFailurePreProcessor;
    private readonly IEditSketchEvent _editSketchEvent;
    private readonly IMainViewModelManager _mainViewModelManager;
    private readonly IPropertiesManager _propertiesManager;
    private readonly IMatchReferenceSurfaceProvider _matchReferenceSurfaceProvider;
    private readonly IMainPropertiesProvider _mainPropertiesProvider;
    private readonly IEditTypePostMaster _editTypePostMaster;
    private readonly ITopoPointsCollector _topoPointsCollector;
    private readonly IReferenceToposolidCreator _referenceToposolidCreator;
    private readonly IInitialSketchCurvesDefines _initialSketchCurvesDefines;
    private readonly IChangeTopoElementTypeProvider _changeTopoElementTypeProvider;
    private readonly ITopoElementCreationFinaliser _topoElementCreationFinaliser;
    private readonly ISlabShapeEditorFailedMessage _shapeEditorFailedMessage;
    private readonly ISplitLineSelectionProvider _splitLineSelectionProvider;
    private readonly ICreaseManager _creaseManager;
    private readonly ICreasesExtractor _creasesExtractor;
    private readonly ISimplifyProvider _simplifyProvider;
    private readonly INotValidSketchCurvesMessage _notValidSketchCurvesMessage;
    private readonly IInPlaceCutManager _inPlaceCutManager;
    private readonly ICurveDrawerEditSketch _curveDrawerEditSketch;
    private readonly IVisualisationManager _visualisationManager;

    /// <summary>
    /// Document context captured by InitiateVariables on a first start only. A restart with undo
    /// reuses the values from the earlier run, so the same instance has to serve every run of a
    /// session.
    /// </summary>
    private Document _doc;
    private UIDocument _uidoc;
    private IViewNavigator _viewNavigator;
    private readonly IRevitWindow _revitWindow;
    private UIApplication _uiapp;
    /// <summary>
    /// Id of the element being edited. Besides being copied into the shared state, it feeds the
    /// properties, hiding, in-place cut checks and the reference geometry read at the end.
    /// </summary>
    private ElementId _initialElementId;
    private readonly IViewSetter _viewSetter;
    private readonly ICurrentState _currentState;
    private readonly IPointsSelector _pointsSelector;
    private readonly IMessagePoster _messagePoster;
    private readonly IGetConnectedPointsPointsManager _getConnectedPointsPointsManager;
    private readonly IPointsAdder _pointsAdder;
    private readonly IFacesAdder _facesAdder;
    private readonly ISlopePathFromPointProvider _slopePathFromPointProvider;
    private readonly IInsertMidPointsSelectionProvider _insertMidPointsSelectionProvider;
    private readonly ISurfaceFromEdgeSelectionProvider _surfaceFromEdgeSelectionProvider;
    private readonly IAddLinesSelectionProvider _addLinesSelectionProvider;

    /// <summary>
    /// Only stores the injected services; no document work happens until Start.
    /// </summary>
    public MainSelectionProvider(IInterfaceManager interfaceManager,
        IDirectShapeCreator directShapeCreator,
        IViewSetter viewSetter,
        ICurrentState currentState,
        IPointsSelector pointsSelector,
        IMessagePoster messagePoster,
        IGetConnectedPointsPointsManager getConnectedPointsPointsManager,
        IPointsAdder pointsAdder,
        IFacesAdder facesAdder,
        ISlopePathFromPointProvider slopePathFromPointProvider,
        IInsertMidPointsSelectionProvider insertMidPointsSelectionProvider,
        ISurfaceFromEdgeSelectionProvider surfaceFromEdgeSelectionProvider,
        IAddLinesSelectionProvider addLinesSelectionProvider,
        IViewNavigator viewNavigator,
        IRevitWindow revitWindow,
        ITopoManager topoManager, ITopoElementMainFactory topoMainElementFactory,
        IProjectTolerance projectTolerance, IUndoRedoManager undoRedoManager,
        ISketchPreviewCreator sketchPreviewCreator,
        IToposolidFailurePreProcessor toposolidFailurePreProcessor,
        IEditSketchEvent editSketchEvent,
        IMainViewModelManager mainViewModelManager,
        IPropertiesManager propertiesManager,
        IMatchReferenceSurfaceProvider matchReferenceSurfaceProvider,
        IMainPropertiesProvider mainPropertiesProvider,
        IEditTypePostMaster editTypePostMaster, ITopoPointsCollector topoPointsCollector,
        IReferenceToposolidCreator referenceToposolidCreator,
        IInitialSketchCurvesDefines initialSketchCurvesDefines,
        IChangeTopoElementTypeProvider changeTopoElementTypeProvider,
        ITopoElementCreationFinaliser topoElementCreationFinaliser,
        ISlabShapeEditorFailedMessage shapeEditorFailedMessage,
        ISplitLineSelectionProvider splitLineSelectionProvider,
        ICreaseManager creaseManager,
        ICreasesExtractor creasesExtractor,
        ISimplifyProvider simplifyProvider,
        INotValidSketchCurvesMessage notValidSketchCurvesMessage,
        IInPlaceCutManager inPlaceCutManager, 
        ICurveDrawerEditSketch curveDrawerEditSketch, 
        IVisualisationManager visualisationManager)
    {
        _interfaceManager = interfaceManager;
        _directShapeCreator = directShapeCreator;
        _viewSetter = viewSetter;
        _currentState = currentState;
        _pointsSelector = pointsSelector;
        _messagePoster = messagePoster;
        _getConnectedPointsPointsManager = getConnectedPointsPointsManager;
        _pointsAdder = pointsAdder;
        _facesAdder = facesAdder;
        _slopePathFromPointProvider = slopePathFromPointProvider;
        _insertMidPointsSelectionProvider = insertMidPointsSelectionProvider;
        _surfaceFromEdgeSelectionProvider = surfaceFromEdgeSelectionProvider;
        _addLinesSelectionProvider = addLinesSelectionProvider;
        _viewNavigator = viewNavigator;
        _revitWindow = revitWindow;
        _topoManager = topoManager;
        _topoMainElementFactory = topoMainElementFactory;
        _projectTolerance = projectTolerance;
        _undoRedoManager = undoRedoManager;
        _sketchPreviewCreator = sketchPreviewCreator;
        _toposolidFailurePreProcessor = toposolidFailurePreProcessor;
        _editSketchEvent = editSketchEvent;
        _mainViewModelManager = mainViewModelManager;
        _propertiesManager = propertiesManager;
        _matchReferenceSurfaceProvider = matchReferenceSurfaceProvider;
        _mainPropertiesProvider = mainPropertiesProvider;
        _editTypePostMaster = editTypePostMaster;
        _topoPointsCollector = topoPointsCollector;
        _referenceToposolidCreator = referenceToposolidCreator;
        _initialSketchCurvesDefines = initialSketchCurvesDefines;
        _changeTopoElementTypeProvider = changeTopoElementTypeProvider;
        _topoElementCreationFinaliser = topoElementCreationFinaliser;
        _shapeEditorFailedMessage = shapeEditorFailedMessage;
        _splitLineSelectionProvider = splitLineSelectionProvider;
        _creaseManager = creaseManager;
        _creasesExtractor = creasesExtractor;
        _simplifyProvider = simplifyProvider;
        _notValidSketchCurvesMessage = notValidSketchCurvesMessage;
        _inPlaceCutManager = inPlaceCutManager;
        _curveDrawerEditSketch = curveDrawerEditSketch;
        _visualisationManager = visualisationManager;
    }

    /// <summary>
    /// Entry point for both first starts and restarts. Temporary points are removed before the
    /// transaction group opens, so a later rollback of the group does not bring them back.
    /// Finalisation and the licence Run/Finish calls happen only when StartTransactionGroup reports
    /// true. The restart path reports true with a null reference geometry, and that null is what
    /// FinalCreation then receives.
    /// </summary>
    public void Start(UIApplication uiApplication, ElementId topoElementId)
    {
        InitiateVariables(uiApplication, topoElementId);

        _topoPointsCollector.RemoveAllTemporaryPoints();

        (bool result, ReferenceGeometry referenceGeometry) = StartTransactionGroup(_initialElementId);

        if (!result)
            return;

        // Run and Finish bracket the finalisation, both keyed by this assembly's file location.
        EnvLicenseManagerProvider.GetInstance().Run(_uiapp, Assembly.GetExecutingAssembly().Location);
        FinalCreation(referenceGeometry);
        EnvLicenseManagerProvider.GetInstance().Finish(_uiapp, Assembly.GetExecutingAssembly().Location);
    }

    /// <summary>
    /// Hands the preview sketch to the edit-sketch handler. OrderCurves2 groups the preview curves
    /// into ordered runs, each run becomes one CurveLoop, and the main window is closed after the
    /// event is raised.
    /// </summary>
    private void RaiseEditSketchEvent()
    {
        List<CurveLoop> curveLoops = GeomUtils.OrderCurves2(_sketchPreviewCreator.GetCurves()).Select(CurveLoop.Create).ToList();
        _editSketchEvent.Raise(curveLoops);

        _revitWindow.Close();
    }

    /// <summary>
    /// On a first start, records the element, application and active document, then initialises the
    /// preview creator, point collector and undo manager against them. On a restart with undo all
    /// of this is skipped and the earlier values stay in place.
    /// </summary>
    private void InitiateVariables(UIApplication uiApplication, ElementId topoElementId)
    {
        if (!IsRestart())
        {
            _currentState.InitialElementId = topoElementId;
            _initialElementId = topoElementId;
            _uiapp = uiApplication;
            _doc = uiApplication.ActiveUIDocument.Document;
            _uidoc = uiApplication.ActiveUIDocument;

            _sketchPreviewCreator.Init(_doc);
            _topoPointsCollector.Init(_uiapp);
            InitialiseUndoRedoManager();
        }
    }

    /// <summary>
    /// Only StartMode.RestartWithUndo counts as a restart; FinishPostAction, which ProceedFinish
    /// sets, does not, so that pass goes through InitStart again.
    /// </summary>
    private bool IsRestart()
    {
        return _currentState.StartMode.Equals(StartMode.RestartWithUndo);
    }

    /// <summary>
    /// Wraps the single reference geometry in a list for the finaliser; it runs after the group has
    /// been committed or rolled back.
    /// </summary>
    private void FinalCreation(ReferenceGeometry referenceGeometry)
    {
        _topoElementCreationFinaliser.Finalise(_uiapp, new List<ReferenceGeometry> { referenceGeometry });
    }

    /// <summary>
    /// Runs the session inside one TransactionGroup named by Data.GetMainTransactionName. Each pass
    /// runs StartMain; if it ended in a restart mode the group is committed and the method returns
    /// at once. Otherwise ProceedFinish decides. A geometry failing the extrapolation check
    /// triggers another pass inside the same open group; any other outcome returns. The using block
    /// disposes the group on every return.
    /// </summary>
    private (bool result, ReferenceGeometry referenceGeometry) StartTransactionGroup(ElementId topoElementId)
    {
        using TransactionGroup transactionGroup = new TransactionGroup(_doc);
        // The poster is given the group before the group starts.
        _messagePoster.SetNotModalMessages(transactionGroup);

        transactionGroup.Start(Data.GetMainTransactionName());
        bool failed;

        do
        {
            // The flag StartMain returns is what ProceedFinish receives as isSucceed; it is false
            // after an initialisation failure.
            failed = StartMain(topoElementId);

            if (IsEndedWithRestart())
            {
                return ProceedRestart(transactionGroup);
            }

            var finish = ProceedFinish(transactionGroup, failed);

            if (!finish.needToRestart)
                return (finish.isSucceed, finish.referenceGeometry);
        } while (true);
    }

    /// <summary>
    /// Handles the three restart modes. EditSketch raises the edit-sketch event and closes the
    /// window, and EditToposolidType launches the edit-type step. RestartWithRooms raises nothing
    /// and only commits.
    /// </summary>
    private (bool, ReferenceGeometry) ProceedRestart(TransactionGroup transactionGroup)
    {
        MainMode mode = _currentState.MainMode;

        if (mode == MainMode.EditSketch)
        {
            RaiseEditSketchEvent();
        }

        if (mode == MainMode.EditToposolidType)
        {
            RaiseEditModeEvent();
        }

        // Committing keeps the session's changes in the document, unlike ProceedFinish, which
        // rolls the group back. No reference geometry is returned.
        transactionGroup.Commit();
        return (true, null);
    }

    private void RaiseEditModeEvent()
    {
        _editTypePostMaster.Launch();
    }

    /// <summary>
    /// Returns (isSucceed, needToRestart, referenceGeometry) for StartTransactionGroup; only the
    /// extrapolation-check branch sets needToRestart.
    /// </summary>
    private (bool isSucceed, bool needToRestart, ReferenceGeometry referenceGeometry) ProceedFinish(TransactionGroup transGroup, bool isSucceed)
    {
        // The navigator state is saved here and restored after the rollback below.
        _viewNavigator.Save(_uidoc);
        // The geometry is read before the group is rolled back; after a failed session it is the
        // invalid geometry instead of a topo manager query.
        var referenceGeometry = GetReferenceGeometry(isSucceed);

        bool toposolidContainning =
            _topoElementCreationFinaliser.CheckReferenceGeometriesForExtrapolation(_uiapp, new List<ReferenceGeometry> { referenceGeometry });

        // A false check does not close the session. The state moves to StartMode FinishPostAction,
        // RestartType ReceSketchPlaneAndLevelsAndRooms, deletion of the initial element and
        // MainMode EditSketch. StartTransactionGroup then loops again without rolling anything
        // back.
        if (!toposolidContainning)
        {
            _currentState.StartMode = StartMode.FinishPostAction;
            _currentState.RestartType = RestartType.ReceSketchPlaneAndLevelsAndRooms;
            _currentState.PostAction = PostAction.DeleteInitialTopoelement;
            _currentState.MainMode = MainMode.EditSketch;
            return (isSucceed, true, referenceGeometry);
        }

        // From here the outcome is final: the group is rolled back, the saved navigator state
        // restored and the undo manager stepped back to its initial mark, in that order.
        transGroup.RollBack();

        _viewNavigator.Restore();
        _undoRedoManager.UndoToInitialMark();

        // After a failed session, redo entries under the main transaction name are erased as well.
        if (!isSucceed)
            _undoRedoManager.EraseRedo(_doc, Data.GetMainTransactionName());

        return (isSucceed, false, referenceGeometry);
    }

    /// <summary>
    /// These are the three modes that end the session by committing and handing over to a later step,
    /// rather than finishing.
    /// </summary>
    private bool IsEndedWithRestart() => _currentState.MainMode.Equals(MainMode.RestartWithRooms) || _currentState.MainMode.Equals(MainMode.EditSketch) || _currentState.MainMode.Equals(MainMode.EditToposolidType);

    private ReferenceGeometry GetReferenceGeometry(bool isSucceed) => isSucceed ? _topoManager.GetReferenceGeometry(_initialElementId) : ReferenceGeometry.GetInvalid();

    /// <summary>
    /// Returns false when the session failed. An initialisation failure returns false immediately,
    /// after posting its message, without entering the tool loop.
    /// </summary>
    private bool StartMain(ElementId topoElementId)
    {
        // InitStart runs whenever StartMode is not RestartWithUndo, including the second pass that
        // ProceedFinish requests.
        if (!IsRestart())
        {
            var (isSucceed, failureReason) = InitStart(topoElementId);

            if (!isSucceed)
            {
                PostInitialisationFailedMessage(failureReason);
                return false;
            }
        }
        else
        {
            InitAfterRestart();
        }

        bool repeat;
        bool failed;

        // Repeats while the first item is false, re-reading MainMode from the shared state on each
        // pass. The second item of the final pass is the method's result.
        do
        {
            (repeat, failed) = StartSingleMainLoop();
        } while (!repeat);

        return failed;
    }

    /// <summary>
    /// The first start of a session: the element's preview copy is built and shown, the sketch and
    /// creases read from it, then its points; an element that cannot be edited fails the start.
    /// Sketch curves that are not valid are offered to the user before the points are created.
    /// </summary>
    private (bool isSucceed, FailureReason failureReason) InitStart(ElementId topoElementId)
    {
        // Entity set-up and the preview copy come first, because the appearance step below needs
        // the preview's category and Id.
        InitEntities();

        ITopoElement topoElement = CreateReferenceTopoElement(topoElementId);

        // This transaction is committed before the validity check, so its changes stay in the
        // group even when the element turns out not to be editable.
        using (Transaction transaction = new Transaction(_doc, "Initialise appearance"))
        {
            transaction.Start();
            SetIniAppearance(topoElement);
            transaction.Commit();
        }

        if (!topoElement.IsElemValid())
            return (false, FailureReason.SlabShapeEditorFailed);

        SetTolerance(topoElement);
        SetCreationTypeOnElement(topoElement);
        SetViewControlsVisibilities(topoElement);
        IninialiseToposolidProperties();
        SetDataToPreviewChanger();

        IList<IList<Curve>> preAddedCurves;
        // Subdivision transparency, the initial sketch and the initial creases share one
        // transaction. The unusable curves returned by the sketch step are posted only after
        // commit, because PostNotValidSketchCurves starts its own transaction and two cannot be
        // open at once.
        using (Transaction transaction = new Transaction(_doc, "Initialise sketch"))
        {
            transaction.Start();
            SetIniAppearanceForToposolidSubDivisions(topoElementId);
            preAddedCurves = CreateSketchIni(new InClassName(topoElementId));
            CreateInitialTopoCreases(topoElementId);
            transaction.Commit();
        }

        if (preAddedCurves.Any())
            PostNotValidSketchCurves(preAddedCurves);

        // Points are created after the user's answer about invalid curves has been applied to the
        // previews.
        CreateInitialTopoPoints(topoElement);
        EnableWindow();

        return (true, FailureReason.None);
    }

    private void PostInitialisationFailedMessage(FailureReason failureReason)
    {
        _shapeEditorFailedMessage.Post(failureReason);
    }

    /// <summary>
    /// A restart rebuilds the sketch only when CreateSketchAfterRestart decides it must, then shows
    /// the window; nothing else from InitStart is repeated.
    /// </summary>
    private void InitAfterRestart()
    {
        CreateSketchAfterRestart();
        EnableWindow();
    }

    /// <summary>
    /// The view model is enabled on every call, but the window is created and shown only when it is
    /// not already active.
    /// </summary>
    private void EnableWindow()
    {
        _mainViewModelManager.SetViewEnabled(true);

        if (_currentState.IsMainWindowActive)
            return;

        _revitWindow.CreateAndShow(_uiapp);
    }

    /// <summary>
    /// Creates a DirectShape in the room separation lines category and deletes it in the same
    /// transaction, so the committed transaction leaves no element behind.
    /// </summary>
    private void ShakePoints()
    {
        using Transaction transaction = new Transaction(_doc, "Shake points");

        transaction.Start();

        DirectShape ds = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_RoomSeparationLines));
        _doc.Delete(ds.Id);

        transaction.Commit();
    }

    /// <summary>
    /// Acts on the user's answer to the invalid curves. NotToResetSketches returns true with no
    /// change. DeleteDirectShapesFromInvalidCurves deletes the direct shape ids the message
    /// reports, and any other answer resets the sketch preview. Both changing answers commit one
    /// transaction and return false.
    /// </summary>
    private bool PostNotValidSketchCurves(IList<IList<Curve>> inValidCurves)
    {
        NotValidSketchCurvesMessageResult res = _notValidSketchCurvesMessage.Post(_doc, inValidCurves);


        if (res.Equals(NotValidSketchCurvesMessageResult.NotToResetSketches))
            return true;


        using Transaction transaction = new Transaction(_doc, "PostNotValidSketchCurves");

        transaction.Start();

        if (res.Equals(NotValidSketchCurvesMessageResult.DeleteDirectShapesFromInvalidCurves))
        {
            var dsIds = _notValidSketchCurvesMessage.GetValidDirShapeIds(_doc);

            // Delete is called only when at least one id was returned.
            if (dsIds.Any())
                _doc.Delete(dsIds);
        }
        else
            _sketchPreviewCreator.ResetPreview();

        transaction.Commit();

        return false;
    }

    /// <summary>
    /// The crease manager is initialised even when the element does not allow creases; only
    /// extraction and insertion are skipped then.
    /// </summary>
    private void CreateInitialTopoCreases(ElementId initialElementId)
    {
        _creaseManager.Init(_doc);

        if (!_topoManager.DoesTopoElementAllowCreases)
            return;

        var initialCreasesAsCurves = GetInitialCreasesAsCurves(initialElementId);

        // The initial element's existing creases are inserted, then the preview is refreshed to
        // show them.
        _topoManager.InsertCurvesAsCreases(initialCreasesAsCurves, true);
        _creaseManager.UpdatePreviewCreases();
    }

    private IList<Curve> GetInitialCreasesAsCurves(ElementId initialElementId)
    {
        return _creasesExtractor.Get(_doc, initialElementId);
    }

    /// <summary>
    /// Only a valid id that resolves to a Toposolid gets its subdivisions made transparent; any
    /// other id is ignored.
    /// </summary>
    private void SetIniAppearanceForToposolidSubDivisions(ElementId topoElementId)
    {
        if (topoElementId.Equals(ElementId.InvalidElementId))
            return;

        Toposolid topo = _doc.GetElement(topoElementId) as Toposolid;
        if (topo == null)
            return;

        _interfaceManager.SetTransparancy(topo.GetSubDivisionIds());
    }

    private void SetDataToPreviewChanger()
    {
        _changeTopoElementTypeProvider.Init(_doc);
    }

    private void SetCreationTypeOnElement(ITopoElement topoElement)
    {
        _mainViewModelManager.SetInitialTypeElementCreation(topoElement.Type);
    }

    private void SetViewControlsVisibilities(ITopoElement topoElement)
    {
        // The main properties panel is enabled only when the element type is Toposolid.
        _mainViewModelManager.SetAreMainPropertiesEnabled(topoElement.Type.Equals(TopoElemType.Toposolid));
    }

    private void IninialiseToposolidProperties()
    {
        _propertiesManager.SetInitialProperties(_initialElementId);
    }

    private IList<IList<Curve>> CreateSketchIni(InClassName inClassName)
    {
        return CreateFromIniTopoElement(inClassName.TopoElementId);
    }

    /// <summary>
    /// Recreates the preview only when RestartType is ReceSketchPlaneAndLevelsAndRooms and the
    /// preview reports WasLastTimeChanged. The recreation becomes one undo step, added after its
    /// transaction commits.
    /// </summary>
    private void CreateSketchAfterRestart()
    {
        if (!_currentState.RestartType.Equals(RestartType.ReceSketchPlaneAndLevelsAndRooms))
            return;

        if (!_sketchPreviewCreator.WasLastTimeChanged)
            return;

        using Transaction transaction = new Transaction(_doc, "CreateSketch");

        transaction.Start();
        _sketchPreviewCreator.Recreate();
        transaction.Commit();

        _undoRedoManager.AddToUndo();
    }

    /// <summary>
    /// The defines service returns a pair: the first item builds the preview sketch, and the second
    /// is the list InitStart posts as not valid sketch curves.
    /// </summary>
    private IList<IList<Curve>> CreateFromIniTopoElement(ElementId topoElementId)
    {
        var res = _initialSketchCurvesDefines.Get(_doc, topoElementId);
        var initialCurves = res.Item1;
        var preAddedCurves = res.Item2;

        _sketchPreviewCreator.Create(initialCurves, true);

        return preAddedCurves;
    }

    /// <summary>
    /// Binds the undo manager to the active UI document; the later AddToUndo, UndoToInitialMark and
    /// EraseRedo calls rely on this.
    /// </summary>
    private void InitialiseUndoRedoManager()
    {
        if (IsRestart())
            return;

        _undoRedoManager.Init(_uidoc);
    }

    /// <summary>
    /// The project-wide minimum distance between points comes from the element on a first start and
    /// is left unchanged on restarts.
    /// </summary>
    private void SetTolerance(ITopoElement topoElement)
    {
        if (IsRestart())
            return;

        _projectTolerance.MinDistanceBetweenPoints = topoElement.GetMinDistanceBetweenPoints();
    }

    /// <summary>
    /// The factory builds the preview element from the id; whether its Id equals the initial
    /// element's id decides if the original gets hidden.
    /// </summary>
    private ITopoElement CreateReferenceTopoElement(ElementId topoElementId)
    {
        return _topoMainElementFactory.CreatePreviewTopoElement(_doc, topoElementId);
    }

    /// <summary>
    /// Initialises the interface manager and direct shape creator with the element's category. An
    /// element that cannot be edited skips the topo settings and hiding, but its category and
    /// element are still unhidden.
    /// </summary>
    private void SetIniAppearance(ITopoElement topoElement)
    {
        _interfaceManager.Init(_uiapp, topoElement.GetCategoryId());
        _directShapeCreator.SetTopoPointCategoryId(topoElement.GetCategoryId());

        if (topoElement.IsElemValid())
        {
            _interfaceManager.SetIniTopoSettings(topoElement.Id);

            if (IsNeedToHideIniElem(topoElement))
                HideIniElem(_initialElementId);
        }

        _interfaceManager.UnHideCategory(topoElement.GetCategoryId());
        _interfaceManager.UnHideElement(topoElement.Id);
    }

    private void HideIniElem(ElementId elementId)
    {
        _interfaceManager.HideElementOnAllOpenedViews(_doc.GetElement(elementId));
    }

    /// <summary>
    /// True only when the preview element's Id is the initial element's id.
    /// </summary>
    private bool IsNeedToHideIniElem(ITopoElement topo) => _initialElementId.Equals(topo.Id) == true;

    /// <summary>
    /// Runs one pass for StartMain and returns (repeat, result). When the main window is no longer
    /// active the loop ends, with a result of true only if the escape came from the main window.
    /// Otherwise the view controls are set for the current MainMode and the matching tool runs.
    /// </summary>
    private (bool, bool) StartSingleMainLoop()
    {
        if (!_currentState.IsMainWindowActive)
            return (true, UltimateTopographyEditTool.IoC.IoCContainer.CurrentState.EscSender.Equals(EscSender.MainWindow));



        SetControlsToView();

        var mode = _currentState.MainMode;

        // Most tools return (true, true) and end the loop after one run. The selector, points
        // adder, faces adder and match-reference tools return their own pair, which can send the
        // loop round again.
        switch (mode)
        {
            case MainMode.Start:
                return StartPointSelectionMode();
            case MainMode.PickPoints:
            case MainMode.AddPoints:
                return StartAddPointsMode();
            case MainMode.AddFace:
                return StartAddFacePoints();
            case MainMode.SlopePath:
                return StartSlopePath();
            case MainMode.InsertMidPoints:
                return StartInsertMidPints();
            case MainMode.SurfaceFromEdge:
                return StartSurfaceFromEdge();
            case MainMode.AddLines:
                return StartAddLines();
            case MainMode.EditSketch:
                return StartEditSketchWithCurveDrawer();
            case MainMode.MainProperties:
                return ShowMainPropertiesWindow();
            // Returns at once; since this mode ends with restart, ProceedRestart then launches the
            // edit-type step.
            case MainMode.EditToposolidType:
                return (true, true);
            case MainMode.MatchReferenceSurface:
                return StartMatchReferenceSurface();
            case MainMode.ChangeTopoElementType:
                return ChangeTopoElementType();
            case MainMode.SplitLine:
                return SplitLine();
            case MainMode.Simplify:
                return Simplify();
            case MainMode.ResetSketch:
                return ResetSketch();


            // A MainMode without a case, such as RestartWithRooms, throws if a pass reaches the
            // switch with it.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Runs the curve drawer, then sets deletion of the initial element and MainMode
    /// RestartWithRooms. That mode ends the session through ProceedRestart, which commits without
    /// raising the edit-sketch event.
    /// </summary>
    private (bool, bool) StartEditSketchWithCurveDrawer()
    {
        _curveDrawerEditSketch.Start(_uiapp);
        _currentState.PostAction = PostAction.DeleteInitialTopoelement;
        _currentState.MainMode = MainMode.RestartWithRooms;
        return (true, true);
    }

    /// <summary>
    /// The first item is whether the in-place cut manager allows the initial element's sketch to be
    /// edited; when it does not, the mode becomes RestartWithRooms.
    /// </summary>
    private (bool, bool) StartEditSketch()
    {
        bool inPlaceCutManagerInputsIsEditable = _inPlaceCutManager.IsEditSketchPossibleToLaunch(_doc.GetElement(_initialElementId));

        if (!inPlaceCutManagerInputsIsEditable)
            _currentState.MainMode = MainMode.RestartWithRooms;

        return (inPlaceCutManagerInputsIsEditable, true);
    }

    /// <summary>
    /// When the in-place cut manager refuses, the mode becomes RestartWithRooms with no reset and
    /// no post-action. Otherwise the preview sketch is reset in its own transaction and recorded as
    /// one undo step after commit. The session then restarts with rooms, deleting the initial
    /// element.
    /// </summary>
    private (bool, bool) ResetSketch()
    {
        bool inPlaceCutManagerInputsIsEditable = _inPlaceCutManager.IsEditSketchPossibleToLaunch(_doc.GetElement(_initialElementId));

        if (!inPlaceCutManagerInputsIsEditable)
        {
            _currentState.MainMode = MainMode.RestartWithRooms;
            return (true, true);
        }


        using Transaction transaction = new Transaction(_doc);

        transaction.Start("Reset Sketch");

        _sketchPreviewCreator.ResetPreview();

        transaction.Commit();

        _undoRedoManager.AddToUndo();
        _currentState.PostAction = PostAction.DeleteInitialTopoelement;
        _currentState.MainMode = MainMode.RestartWithRooms;
        return (true, true);
    }

    private (bool, bool) Simplify()
    {
        _simplifyProvider.Start(_uiapp);
        return (true, true);
    }

    private (bool, bool) SplitLine()
    {
        _splitLineSelectionProvider.Start(_uiapp);
        return (true, true);
    }

    private (bool, bool) ChangeTopoElementType()
    {
        _changeTopoElementTypeProvider.Start();
        return (true, true);
    }

    private (bool, bool) ShowMainPropertiesWindow()
    {
        _mainPropertiesProvider.Start(_uiapp);
        return (true, true);
    }

    /// <summary>
    /// Starts with an empty list of element ids and passes the tool's pair straight back to the
    /// loop.
    /// </summary>
    private (bool, bool) StartMatchReferenceSurface()
    {
        return _matchReferenceSurfaceProvider.Start(_uiapp, new List<ElementId>());
    }

    private (bool, bool) StartAddLines()
    {
        _addLinesSelectionProvider.Start(_uiapp);
        return (true, true);
    }

    private (bool, bool) StartSurfaceFromEdge()
    {
        _surfaceFromEdgeSelectionProvider.Start(_uiapp);
        return (true, true);
    }

    private (bool result, bool Completed) StartInsertMidPints()
    {
        _insertMidPointsSelectionProvider.Start(_uiapp);
        return (true, true);
    }

    private (bool, bool) StartSlopePath()
    {
        _slopePathFromPointProvider.Start(_uiapp);
        return (true, true);
    }

    private (bool, bool) StartAddFacePoints()
    {
        return _facesAdder.Start(_uiapp);
    }

    private (bool, bool) StartAddPointsMode()
    {
        return _pointsAdder.Start(_uiapp);
    }


    private (bool, bool) StartPointSelectionMode()
    {
        return _pointsSelector.Start(_uiapp);
    }

    /// <summary>
    /// Applied before every dispatch, so the view controls always match the mode about to run.
    /// </summary>
    private void SetControlsToView()
    {
        _viewSetter.SetViews(_currentState.MainMode);
    }

    /// <summary>
    /// Binds the direct shape creator and the connected-points manager to the current document;
    /// skipped on restarts.
    /// </summary>
    private void InitEntities()
    {
        if (IsRestart())
            return;

        _directShapeCreator.Init(_doc);
        _getConnectedPointsPointsManager.Init(_uidoc);
    }

    /// <summary>
    /// Points from an earlier run are deleted first, so Create builds the set from the element
    /// alone; the visualisation is refreshed and the window activated afterwards.
    /// </summary>
    private void CreateInitialTopoPoints(ITopoElement topo)
    {
        DeletePreviousTopoPoints();

        _topoManager.Create(_uiapp, topo);
        _topoManager.UpdateVisualisation();
        _revitWindow.Activate();
    }

    private void DeletePreviousTopoPoints()
    {
        _topoPointsCollector.DeleteAllCurrentPoints();
    }
}
