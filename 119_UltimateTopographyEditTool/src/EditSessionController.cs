/*
 * Runs one edit session on an element picked by id. TryEnableEdit stores the application, document
 * and id, then getSketchEditResult wraps runEditLoop in a transaction group that is always rolled
 * back. runEditLoop first prepares everything in one transaction (giveStateFromToposolid). It then
 * polls getEditState, which dispatches on _toolContext.MainMode, until a built topography passes
 * the element filter or a mode ends the session. The shared _toolContext mode and command id steer
 * the loop, and is_dev skips most document-changing steps. InitEverything must run before any
 * other method, because all of them read _doc, _uiDoc, _uiapp and _pointElementId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LicenseManager;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InPlaceCutManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.EditTypePostMasterNS;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Stateful per session: the document handles are overwritten on each TryEnableEdit call, and the
/// injected services are called in a fixed order by giveStateFromToposolid and by mode in
/// getEditState.
/// </summary>
internal sealed class EditSessionController : IElementChecker2
{
    private readonly IInterfaceManager _interfaceManager;
    private readonly IGeometryHost _geometryHost;
    private IProfileEditor _profileEditor;
    private readonly ITopographyBuilder _topographyBuilder;
    private readonly IToleranceSettings _toleranceSettings;
    private readonly IViewController _viewController;
    private readonly IInnerLineSetter _innerLineSetter;
    private readonly FailureContext _failureContext;
    private readonly ICurveLoopProcessor _curveLoopProcessor;
    private readonly IToolViewController _toolViewController;
    private readonly IElementEditor _elementEditor;
    private readonly IPairValidator _pairValidator;
    private readonly ICommandRunner _commandRunner;
    private readonly IEditTypePostMaster _editTypePostMaster;
    private readonly ISegmentManager _segmentManager;
    private readonly IToposolidEditor _toposolidEditor;
    private readonly ICurveSplitResultProvider _curveSplitResultProvider;
    private readonly IRefresher _refresher;
    private readonly IElementFilterRunner _elementFilterRunner;
    private readonly IHandler _handler;
    private readonly IPostLoad _postLoad;
    private readonly ICurveIndex _curveIndex;
    private readonly ICurveProvider _curveProvider;
    private readonly IHandlerRunner _handlerRunner;
    private readonly IElementCollector2 _elementCollector;
    private readonly IInPlaceCutManager _inPlaceCutManager;
    private readonly IAppHost _appHost;
    private readonly ISettingsStore _settingsStore;
    private readonly IPointFactory _pointFactory;
    private readonly IModeController _modeController;
    private readonly IToolContext _toolContext;
    private readonly IUiStateProvider _uiStateProvider;
    private readonly ITransactionRunner _transactionRunner;
    private readonly ISelectionProvider _selectionProvider;
    private readonly IFlagProvider _flagProvider;
    private readonly IAppStatus _appStatus;
    private readonly IRunnable _runnable;
    private readonly IAppInitializer _appInitializer;
    private readonly IStartupHandler _startupHandler;
    private readonly IInitializer _initializer;
    /// <summary>
    /// _doc, _uiDoc, _uiapp and _pointElementId stay null until InitEverything sets them from the
    /// call's arguments.
    /// </summary>
    private Document _doc;
    private UIDocument _uiDoc;
    private IViewNavigator _viewNavigator;
    private readonly IToolCommandHandler2 _toolCommandHandler;
    private UIApplication _uiapp;
    private ElementId _pointElementId;

    public EditSessionController(
        IInterfaceManager interfaceManager,
        IGeometryHost geometryHost,
        IModeController modeController,
        IToolContext toolContext,
        IUiStateProvider uiStateProvider,
        ITransactionRunner transactionRunner,
        ISelectionProvider selectionProvider,
        IFlagProvider flagProvider,
        IAppStatus appStatus,
        IRunnable runnable,
        IAppInitializer appInitializer,
        IStartupHandler startupHandler,
        IInitializer initializer,
        IViewNavigator viewNavigator,
        IToolCommandHandler2 toolCommandHandler,
        IProfileEditor profileEditor,
        ITopographyBuilder topographyBuilder,
        IToleranceSettings toleranceSettings,
        IViewController viewController,
        IInnerLineSetter innerLineSetter,
        FailureContext failureContext,
        ICurveLoopProcessor curveLoopProcessor,
        IToolViewController toolViewController,
        IElementEditor elementEditor,
        IPairValidator pairValidator,
        ICommandRunner commandRunner,
        IEditTypePostMaster editTypePostMaster,
        ISegmentManager segmentManager,
        IToposolidEditor toposolidEditor,
        ICurveSplitResultProvider curveSplitResultProvider,
        IRefresher refresher,
        IElementFilterRunner elementFilterRunner,
        IHandler handler,
        IPostLoad postLoad,
        ICurveIndex curveIndex,
        ICurveProvider curveProvider,
        IHandlerRunner handlerRunner,
        IElementCollector2 elementCollector,
        IInPlaceCutManager inPlaceCutManager,
        IAppHost appHost,
        ISettingsStore settingsStore,
        IPointFactory pointFactory
    )
    {
        _interfaceManager = interfaceManager;
        _geometryHost = geometryHost;
        _modeController = modeController;
        _toolContext = toolContext;
        _uiStateProvider = uiStateProvider;
        _transactionRunner = transactionRunner;
        _selectionProvider = selectionProvider;
        _flagProvider = flagProvider;
        _appStatus = appStatus;
        _runnable = runnable;
        _appInitializer = appInitializer;
        _startupHandler = startupHandler;
        _initializer = initializer;
        _viewNavigator = viewNavigator;
        _toolCommandHandler = toolCommandHandler;
        _profileEditor = profileEditor;
        _topographyBuilder = topographyBuilder;
        _toleranceSettings = toleranceSettings;
        _viewController = viewController;
        _innerLineSetter = innerLineSetter;
        _failureContext = failureContext;
        _curveLoopProcessor = curveLoopProcessor;
        _toolViewController = toolViewController;
        _elementEditor = elementEditor;
        _pairValidator = pairValidator;
        _commandRunner = commandRunner;
        _editTypePostMaster = editTypePostMaster;
        _segmentManager = segmentManager;
        _toposolidEditor = toposolidEditor;
        _curveSplitResultProvider = curveSplitResultProvider;
        _refresher = refresher;
        _elementFilterRunner = elementFilterRunner;
        _handler = handler;
        _postLoad = postLoad;
        _curveIndex = curveIndex;
        _curveProvider = curveProvider;
        _handlerRunner = handlerRunner;
        _elementCollector = elementCollector;
        _inPlaceCutManager = inPlaceCutManager;
        _appHost = appHost;
        _settingsStore = settingsStore;
        _pointFactory = pointFactory;
    }

    /// <summary>
    /// Returns false as soon as the edit loop fails; otherwise the result is the element filter's
    /// CanDelete answer for the accepted topography, computed between the license manager's Run and
    /// Finish calls.
    /// </summary>
    public bool TryEnableEdit(UIApplication uiapp, ElementId elementId, bool is_dev)
    {
        InitEverything(uiapp, elementId, is_dev);
        var sketch_edit_result = getSketchEditResult(_pointElementId, is_dev);

        // Optimize runs before the success check, so the segment manager is optimized even when
        // the session failed.
        _segmentManager.Optimize();
        if (!sketch_edit_result.Item1)
        {
            return false;
        }

        // The license Run/Finish pair brackets only ManagerAfterSketchEdit, not the edit loop,
        // which has already finished and been rolled back at this point.
        EnvLicenseManagerProvider.GetInstance().Run(_uiapp, Assembly.GetExecutingAssembly().Location);
        var outPutStatus = ManagerAfterSketchEdit(sketch_edit_result.Item2);
        EnvLicenseManagerProvider.GetInstance().Finish(_uiapp, Assembly.GetExecutingAssembly().Location);

        return outPutStatus;
    }

    /// <summary>
    /// The inner lines are ordered into chains and turned into CurveLoops before Undo runs, so the
    /// loops reflect the lines as they were before the undo.
    /// </summary>
    private void getAllRandomPolylines()
    {
        var sketchPoly2 = GeomUtils.OrderCurves2(_innerLineSetter.GetInnerLines())
            .Select(CurveLoop.Create).ToList();

        _toolCommandHandler.Undo();

        _curveLoopProcessor.ProcessCurveLoops(sketchPoly2);
    }

    /// <summary>
    /// The element id is applied to the tool context before the document handles are stored, and
    /// InitViewNav runs after _uiDoc is set because it passes _uiDoc to the view controller.
    /// </summary>
    private void InitEverything(UIApplication uiapp, ElementId elementId, bool is_dev)
    {
        _toolContext.ApplyState(elementId);

        _doc = uiapp.ActiveUIDocument.Document;
        _uiDoc = uiapp.ActiveUIDocument;

        _uiapp = uiapp;
        _pointElementId = elementId;

        InitViewNav();
        _segmentManager.Initialize(_uiapp);

        // In dev mode the inner line setter is never initialized with the document.
        if (is_dev)
        {
            return;
        }

        _innerLineSetter.Initialize(_doc);
    }

    #region Methods

    /// <summary>
    /// True when the reference match mode is Restart; applyMinimumDistance uses it to leave the
    /// tolerance unchanged.
    /// </summary>
    bool IsFailed()
    {
        return _toolContext.GetReferenceMatchMode().Equals(ReferenceMatchMode.Restart);
    }

    /// <summary>
    /// Wraps the single topography in a one-item list because the filter runner works on lists.
    /// </summary>
    private bool ManagerAfterSketchEdit(TopographyBuilder topography)
    {
        return _elementFilterRunner.CanDelete(_uiapp, new List<TopographyBuilder>
        {
            topography
        });
    }

    /// <summary>
    /// Every transaction committed inside runEditLoop belongs to this group, and the group is
    /// rolled back whether or not the loop succeeded. Only the returned flag and topography outlive
    /// the call, and the finally block disposes the group even if the loop throws.
    /// </summary>
    private (bool, TopographyBuilder) getSketchEditResult(ElementId elementId, bool is_dev)
    {
        var transactionGroup = new TransactionGroup(_doc);
        try
        {
            _transactionRunner.RunInGroup(transactionGroup);

            transactionGroup.Start(Data.GetMainTransactionName());

            var state = runEditLoop(elementId, is_dev);
            var succeeded = state.Item1;
            var topography = state.Item2;

            // The view state is saved before the rollback and restored after it, so the rollback
            // does not undo the navigation done during the session.
            _viewNavigator.Save(_uiDoc);
            transactionGroup.RollBack();
            _viewController.DisposeTemporaryGraphics();
            _viewNavigator.Restore();

            // On failure only, the view named by the main transaction name is shown after the
            // rollback.
            if (!succeeded)
            {
                _viewController.ShowViewByName(_doc, Data.GetMainTransactionName());
            }

            return (succeeded, topography);
        }
        finally
        {
            transactionGroup.Dispose();
        }
    }

    /// <summary>
    /// Dispatches on the current mode, commits rather than rolls back the group, and always reports
    /// (false, null).
    /// </summary>
    private (bool, TopographyBuilder) resultCondition2(TransactionGroup transactionGroup)
    {
        switch (_toolContext.MainMode)
        {
            case MainMode.EditSketch:
                getAllRandomPolylines();
                break;
            case MainMode.EditToposolidType:
                showEditTopoTypeWindow();
                break;
        }

        transactionGroup.Commit();

        return (false, null);
    }

    private void showEditTopoTypeWindow()
    {
        _editTypePostMaster.Launch();
    }

    /// <summary>
    /// When CanApply accepts the topography from showErrorBox, the group is rolled back and
    /// (is_dev, false, info) is returned. Otherwise the context is reset to Restart,
    /// ReconsiderSketch, Start and PickSketch, and (is_dev, true, info) is returned.
    /// </summary>
    private (bool, bool, TopographyBuilder) resultCondition(TransactionGroup transactionGroup, bool is_dev)
    {
        _viewNavigator.Save(_uiDoc);
        var info = showErrorBox(is_dev);

        if (_elementFilterRunner.CanApply(_uiapp, new List<TopographyBuilder>
            {
                info
            }))
        {
            transactionGroup.RollBack();
            _viewController.DisposeTemporaryGraphics();
            _viewNavigator.Restore();

            if (!is_dev)
            {
                _viewController.ShowViewByName(_doc, Data.GetMainTransactionName());
            }

            return (is_dev, false, info);
        }

        _toolContext.ApplyState(ReferenceMatchMode.Restart);
        _toolContext.ApplyState(SketchEditMode.ReconsiderSketch);
        _toolContext.MainMode = MainMode.Start;
        _toolContext.ApplyState(CommandId.PickSketch);

        return (is_dev, true, info);
    }

    /// <summary>
    /// True for either EditSketch or EditToposolidType.
    /// </summary>
    private bool IsSketchEdit()
    {
        return _toolContext.MainMode.Equals(MainMode.EditSketch) ||
               _toolContext.MainMode.Equals(MainMode.EditToposolidType);
    }

    /// <summary>
    /// Outside dev mode this returns an empty builder without consulting the profile editor.
    /// </summary>
    private TopographyBuilder showErrorBox(bool is_dev)
    {
        if (!is_dev)
        {
            return TopographyBuilder.CreateEmpty();
        }

        return _profileEditor.BuildTopography(_pointElementId);
    }

    /// <summary>
    /// The loop has only two exits: a (true, false) edit state gives (false, null), and a built
    /// topography accepted by CanApply gives (true, topography). For example, (true, true) plus a
    /// rejected topography puts the tool back into drawing mode with Start and PickSketch, and
    /// polling resumes. A state with Item1 false polls again immediately.
    /// </summary>
    private (bool, TopographyBuilder) runEditLoop(ElementId elementId, bool is_dev)
    {
        var state = giveStateFromToposolid(elementId, is_dev);
        if (!state.Item1)
        {
            // The setup payload (None, Empty or Applied) is handed to the handler only when setup
            // reports failure.
            handleEditState(state.Item2);
            return (false, null);
        }

        // Refreshes open views so the committed setup transaction is visible before the first
        // poll.
        _uiDoc.UpdateAllOpenViews();

        while (true)
        {
            var editState = getEditState();
            if (!editState.Item1)
            {
                continue;
            }

            if (!editState.Item2)
            {
                return (false, null);
            }

            var topography = _profileEditor.BuildTopography(_pointElementId);
            if (!isRejected(topography))
            {
                return (true, topography);
            }

            // Re-enters drawing mode so the next poll dispatches on Start instead of exiting
            // again.
            _toolContext.SetDrawingActive(true);
            _toolContext.ApplyState(CommandId.PickSketch);
            _toolContext.MainMode = MainMode.Start;
        }
    }

    /// <summary>
    /// Inverse of CanApply: true means the filter refused this topography.
    /// </summary>
    private bool isRejected(TopographyBuilder topography)
    {
        return !_elementFilterRunner.CanApply(_uiapp, new List<TopographyBuilder>
        {
            topography
        });
    }

    private void handleEditState(SettingsPayload state)
    {
        _handler.Handle(state);
    }

    /// <summary>
    /// Any hidden sketch lines are unhidden before the tool view is shown.
    /// </summary>
    private void revertAndShowTool()
    {
        RevertOrphanedSketchesIfNecessary();
        showToolView();
    }

    /// <summary>
    /// The tool command runs only when drawing is not already active.
    /// </summary>
    private void showToolView()
    {
        _toolViewController.ShowView(true);
        if (_toolContext.IsDrawingActive())
        {
            return;
        }

        _toolCommandHandler.ExecuteCommand(_uiapp);
    }

    /// <summary>
    /// Setup runs in one transaction whose failures are seen through the failure context. A null
    /// topography gives (false, None) after a rollback. After a successful commit, an empty border
    /// list gives (true, Empty), and a non-empty one gives (the physical creation outcome,
    /// Applied). Any other outcome gives (false, None).
    /// </summary>
    private (bool, SettingsPayload) giveStateFromToposolid(ElementId elementId, bool is_dev)
    {
        // Resets the sketch edit mode before setup so no earlier session's mode remains.
        _toolContext.ApplyState(SketchEditMode.Undefined);

        var t = new Transaction(_doc);
        try
        {
            ((TransactionSetter)_failureContext).Set(t);
            // t is bound to the failure context before Start, so after Commit
            // IsSlabShapeEditorFailed describes failures raised by this transaction.
            t.Start(StringResolver.Lookup2(-1193610316));

            // The geometry host and selection provider receive the document before getTopography
            // and setupInterface use them.
            InitVariousTools();

            if (!is_dev)
            {
                ReInitializeEverythingFromEarlier();
            }

            // Dev mode takes the profile editor's current topography; otherwise the geometry is
            // built from the element id.
            var toposolid = getTopography(elementId, is_dev);

            if (toposolid == null)
            {
                t.RollBack();
                return (false, SettingsPayload.None);
            }

            // Regenerate makes the geometry read by the following steps reflect the changes made
            // so far in t.
            _doc.Regenerate();

            if (!is_dev)
            {
                prepareSlabShapeEditors();
            }

            if (!is_dev)
            {
                deleteSketchIfToposolidInvalid(toposolid);
            }

            if (!is_dev)
            {
                applyMinimumDistance(toposolid);
            }

            // setupInterface runs before prepareSegments so the interface manager and geometry
            // host already target this element.
            setupInterface(toposolid);
            prepareSegments(toposolid, is_dev);
            WallCompleter(_pointElementId, is_dev);
            // In dev mode this list is always empty, so a successful dev commit ends in the Empty
            // branch.
            var list = getBorderCurvesFromSolidStone(new ElementIdHolder(_pointElementId), is_dev);
            // Marks the tool view busy exactly when the topography type is Toposolid.
            checkToposolidCreationStatus(_profileEditor.GetTopography());
            if (!is_dev)
            {
                _commandRunner.Run();
            }

            if (!is_dev)
            {
                _toposolidEditor.Initialize(_uiapp);
            }

            finalizeSketchEdit(elementId);
            var transactionStatus = t.Commit();

            // The topography is read again after Commit and treated as null if the failure context
            // recorded a slab shape editor failure.
            toposolid = ((TransactionSetter)_failureContext).IsSlabShapeEditorFailed ? null : _profileEditor.GetTopography();
            if (toposolid != null &&
                transactionStatus.Equals(TransactionStatus.Committed))
            {
                // No invalid-orientation loops means there is nothing to create physically.
                if (!list.Any())
                {
                    removeCreatedToposolidAndManager();

                    _viewController.RefreshActiveView();
                    return (true, SettingsPayload.Empty);
                }

                var outCome = tryCreateToposolidSketchPhysically(list);

                _viewController.RefreshActiveView();
                return (outCome, SettingsPayload.Applied);
            }

            _viewController.RefreshActiveView();
            return (false, SettingsPayload.None);
        }
        finally
        {
            t.Dispose();
        }
    }

    /// <summary>
    /// Dev mode bypasses the builder and reuses the profile editor's topography.
    /// </summary>
    private ITopographyElement getTopography(ElementId elementId, bool is_dev)
    {
        if (is_dev)
        {
            return _profileEditor.GetTopography();
        }

        return getTopographyGeometry(elementId);
    }

    /// <summary>
    /// Creates a generic-model DirectShape and deletes it again within one committed transaction.
    /// </summary>
    private void removeCreatedToposolidAndManager()
    {
        var t = new Transaction(_doc);
        try
        {
            t.Start(StringResolver.Lookup2(-1193610359));
            var ds =
                DirectShape.CreateElement(_doc,
                    new ElementId(BuiltInCategory.OST_GenericModel));
            _doc.Delete(ds.Id);

            t.Commit();
        }
        finally
        {
            t.Dispose();
        }
    }

    /// <summary>
    /// ErrorPolylinesInvalid returns false before any transaction starts. IsSubdivision deletes the
    /// collected subdivision ids, and every other result takes the inner curves instead. Once the
    /// transaction is committed the method returns true, whatever the commit status.
    /// </summary>
    private bool tryCreateToposolidSketchPhysically(IList<IList<Curve>> polylines)
    {
        var subdivisionResult = _elementCollector.ClassifyCurves(_doc, polylines);

        if (subdivisionResult.Equals(DeleteResult.ErrorPolylinesInvalid))
        {
            return false;
        }

        var t = new Transaction(_doc);
        try
        {
            t.Start(StringResolver.Lookup2(-1193620923));
            if (subdivisionResult.Equals(DeleteResult.IsSubdivision))
            {
                var toposolidSubdivisionElementIds =
                    _elementCollector.CollectSubdivisionIds(_doc);
                // Delete is called only when at least one subdivision id was collected.
                if (toposolidSubdivisionElementIds.Any())
                {
                    _doc.Delete(toposolidSubdivisionElementIds);
                }
            }
            else
            {
                _innerLineSetter.TakeCurves();
            }

            t.Commit();
        }
        finally
        {
            t.Dispose();
        }

        return true;
    }

    /// <summary>
    /// Does nothing unless the profile editor has walls to complete. In dev mode the document is
    /// indexed and flushed without setting any boundary. Otherwise the wall cut curves are set as
    /// the boundary with false before the flush. The final Cast throws InvalidCastException if any
    /// indexed item is not a Curve.
    /// </summary>
    void WallCompleter(ElementId elementId, bool is_dev)
    {
        if (!_profileEditor.HasWallsToComplete())
        {
            return;
        }

        _curveIndex.IndexDocument(_doc);
        if (is_dev)
        {
            _curveIndex.Flush();
            return;
        }

        var wallCuts = getPolylinesOfCutOutWalls(elementId);

        _profileEditor.TrySetBoundary(wallCuts, false);
        _curveIndex.Flush();
        _curveIndex.GetItems(_curveIndex.GetAllItems().Cast<Curve>().ToList());
    }

    private IList<Curve> getPolylinesOfCutOutWalls(ElementId elementId)
    {
        return _curveProvider.GetCurves(_doc, elementId);
    }

    /// <summary>
    /// Skips invalid ids and elements that are not Toposolids, so transparency is set only on a
    /// real Toposolid's subdivisions.
    /// </summary>
    private void finalizeSketchEdit(ElementId elementId)
    {
        if (elementId.Equals(ElementId.InvalidElementId))
        {
            return;
        }

        if (_doc.GetElement(elementId) is not Toposolid toposolidElement)
        {
            return;
        }

        _interfaceManager.SetTransparancy(toposolidElement.GetSubDivisionIds());
    }

    private void prepareSlabShapeEditors()
    {
        _refresher.RefreshFor(_doc);
    }

    private void deleteSketchIfToposolidInvalid(ITopographyElement toposolid)
    {
        _toolViewController.SetView(toposolid.Type);
    }

    /// <summary>
    /// Passes true only when the element type is Toposolid.
    /// </summary>
    private void checkToposolidCreationStatus(ITopographyElement toposolids)
    {
        _toolViewController.SetBusy(toposolids.Type.Equals(UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.Toposolid));
    }

    private void ReInitializeEverythingFromEarlier()
    {
        _elementEditor.Reinitialize(_pointElementId);
    }

    /// <summary>
    /// Dev mode takes the inner curves and sets them back with the flag true, then returns an empty
    /// list. Non-dev mode returns the loops that the shape editor split reported with invalid
    /// orientation.
    /// </summary>
    private IList<IList<Curve>> getBorderCurvesFromSolidStone(ElementIdHolder solidStone, bool is_dev)
    {
        if (is_dev)
        {
            var curveLoops = _innerLineSetter.TakeCurves();

            _innerLineSetter.SetCurves(curveLoops, true);

            return new List<IList<Curve>>();
        }
        else
        {
            return getResultOfShapeEditor(solidStone.GetId());
        }
    }

    /// <summary>
    /// Acts only in EditSketch mode with hidden lines present. The lines are unhidden in their own
    /// committed transaction, and the view is refreshed after that transaction is disposed.
    /// </summary>
    private void RevertOrphanedSketchesIfNecessary()
    {
        if (!_toolContext.GetSketchEditMode().Equals(SketchEditMode.EditSketch))
        {
            return;
        }

        if (!_innerLineSetter.HasHiddenLines())
        {
            return;
        }

        var t = new Transaction(_doc);
        try
        {
            t.Start(StringResolver.Lookup2(-1193610343));

            _innerLineSetter.UnhideLines();

            t.Commit();
        }
        finally
        {
            t.Dispose();
        }

        _viewController.RefreshActiveView();
    }

    /// <summary>
    /// The first split result feeds the inner line setter. Only the second, the invalid-orientation
    /// loops, is returned, and its emptiness decides the Empty or Applied branch in
    /// giveStateFromToposolid.
    /// </summary>
    private IList<IList<Curve>> getResultOfShapeEditor(ElementId toposolid_selected)
    {
        var dataTuple = _curveSplitResultProvider.SplitCurves(_doc, toposolid_selected);
        var curveLoopsFromSlabShape = dataTuple.Item1;
        var invalidOrientationSlabShapeCurveLoops = dataTuple.Item2;

        _innerLineSetter.SetCurves(curveLoopsFromSlabShape, true);

        return invalidOrientationSlabShapeCurveLoops;
    }

    private void InitViewNav()
    {
        _viewController.ShowView(_uiDoc);
    }

    /// <summary>
    /// With the reference match mode at Restart the element's minimum distance is not copied into
    /// the tolerance settings.
    /// </summary>
    private void applyMinimumDistance(ITopographyElement toposolid)
    {
        if (IsFailed())
        {
            return;
        }

        _toleranceSettings.SetMinimumDistance(toposolid.GetMinimumDistance());
    }

    private ITopographyElement getTopographyGeometry(ElementId elementId)
    {
        return _topographyBuilder.GetGeometry(_doc, elementId);
    }

    /// <summary>
    /// Initialization and unhiding use GetId(), while the reference settings and element unhide use
    /// Id. When a reference-based element differs from the picked element, the picked element is
    /// hidden in all open views.
    /// </summary>
    private void setupInterface(ITopographyElement toposolid)
    {
        _interfaceManager.Init(_uiapp, toposolid.GetId());
        _geometryHost.SetTargetElementId(toposolid.GetId());
        if (toposolid.IsReferenceBased())
        {
            _interfaceManager.SetIniTopoSettings(toposolid.Id);
        }

        if (toposolid.IsReferenceBased() && isOtherElement(toposolid))
        {
            ReferenceSlabHider(_pointElementId);
        }

        _interfaceManager.UnHideCategory(toposolid.GetId());
        _interfaceManager.UnHideElement(toposolid.Id);
    }

    private void ReferenceSlabHider(ElementId elementId)
    {
        _interfaceManager.HideElementOnAllOpenedViews(_doc.GetElement(elementId));
    }

    private bool isOtherElement(ITopographyElement toposolid)
    {
        return !_pointElementId.Equals(toposolid.Id);
    }

    /// <summary>
    /// Returns (ready, proceed). If drawing is inactive or a draw-mode or sketch change is pending,
    /// the mode switch is skipped and proceed is whether the UI tool status is Finished. Otherwise
    /// the mode controller is synced first, and most modes return (false, false) so runEditLoop
    /// polls again. EditToposolidType returns (true, false), which ends the loop with failure, and
    /// an unlisted mode throws ArgumentOutOfRangeException.
    /// </summary>
    private (bool, bool) getEditState()
    {
        if (CheckIfDrawingIsAboutToPickNewSketch())
        {
            return (true, ServiceContainer.GetActiveUIDocument().GetToolStatus().Equals(ToolStatus.Finished));
        }

        HandlePropertiesForKeyboardShortcut();

        switch (_toolContext.MainMode)
        {
            case MainMode.Start:
                return Start();
            case MainMode.AddPoints:
                return AddPointsToSketch();
            case MainMode.AddFace:
                return AddFace();
            case MainMode.SlopePath:
                return WarpSketch();
            case MainMode.InsertMidPoints:
                return InsertMidPointsViaMouse();
            case MainMode.SurfaceFromEdge:
                return SurfaceFromEdge();
            case MainMode.AddLines:
                return AddLines();
            case MainMode.EditSketch:
                return EditSketch();
            case MainMode.EditToposolidType:
                return (true, false);
            case MainMode.ResetSketch:
                return ResetSketch();
            case MainMode.MatchReferenceSurface:
                return MatchReferenceSurface();
            case MainMode.MainProperties:
                return LaunchMainPropertiesWindow();
            case MainMode.ChangeTopoElementType:
                return LaunchChangeToposolidTypesManager();
            case MainMode.SplitLine:
                return LaunchSplitSketchLines();
            case MainMode.Simplify:
                return LaunchSimplifyPoints();
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// True when drawing is inactive, or when the command id is one of the two about-to-change ids.
    /// </summary>
    private bool CheckIfDrawingIsAboutToPickNewSketch()
    {
        if (!_toolContext.IsDrawingActive())
        {
            return true;
        }

        return _toolContext.GetCommandId().Equals(CommandId.DrawModeIsAboutToChange) ||
               _toolContext.GetCommandId().Equals(CommandId.SketchIsAboutToChange);
    }

    /// <summary>
    /// After opening the sketch editor the context is reset to Start and PickSketch, so the next
    /// poll restarts from the picking state.
    /// </summary>
    private (bool, bool) EditSketch()
    {
        _appHost.OpenSketchEditor(_uiapp);
        _toolContext.MainMode = MainMode.Start;
        _toolContext.ApplyState(CommandId.PickSketch);
        return (false, false);
    }

    /// <summary>
    /// An element that cannot launch edit sketch sends the mode back to Start, and the eligibility
    /// is reported as Item1.
    /// </summary>
    private (bool, bool) EditWithAllPoints()
    {
        bool eligibility = _inPlaceCutManager.IsEditSketchPossibleToLaunch(_doc.GetElement(_pointElementId));
        if (!eligibility)
        {
            _toolContext.MainMode = MainMode.Start;
        }

        return (eligibility, false);
    }

    /// <summary>
    /// An ineligible element returns to Start without touching the document. Otherwise the inner
    /// curves are taken in a committed transaction, the view is refreshed, and the context is reset
    /// to Start and PickSketch.
    /// </summary>
    private (bool, bool) ResetSketch()
    {
        if (!_inPlaceCutManager.IsEditSketchPossibleToLaunch(_doc.GetElement(_pointElementId)))
        {
            _toolContext.MainMode = MainMode.Start;
            return (false, false);
        }

        var t = new Transaction(_doc);
        try
        {
            t.Start(StringResolver.Lookup2(-1193610655));
            _innerLineSetter.TakeCurves();
            t.Commit();
        }
        finally
        {
            t.Dispose();
        }

        _viewController.RefreshActiveView();
        _toolContext.MainMode = MainMode.Start;
        _toolContext.ApplyState(CommandId.PickSketch);

        if (MakeThisSketchEditAMaterialReset())
        {
            RelocateSketchToToposolid();
        }

        return (false, false);
    }

    /// <summary>
    /// Relocates only when the topography is a TopographyMeshEditor, but updates the open views in
    /// either case.
    /// </summary>
    private void RelocateSketchToToposolid()
    {
        (_profileEditor.GetTopography() as TopographyMeshEditor)?.Relocate();

        _uiDoc.UpdateAllOpenViews();
    }

    private bool MakeThisSketchEditAMaterialReset()
    {
        return false;
    }

    private (bool, bool) LaunchSimplifyPoints()
    {
        _handlerRunner.RunHandler(_uiapp);
        return (false, false);
    }

    private (bool, bool) LaunchSplitSketchLines()
    {
        _postLoad.Load(_uiapp);
        return (false, false);
    }

    private (bool, bool) LaunchChangeToposolidTypesManager()
    {
        _refresher.Refresh();
        return (false, false);
    }

    private (bool, bool) LaunchMainPropertiesWindow()
    {
        _commandRunner.Run(_uiapp);
        return (false, false);
    }

    /// <summary>
    /// The pair validator's answer becomes the loop state directly, so it can end the session.
    /// </summary>
    private (bool, bool) MatchReferenceSurface()
    {
        return _pairValidator.Execute(_uiapp, new List<ElementId>());
    }

    private (bool, bool) AddLines()
    {
        _initializer.Initialize(_uiapp);
        return (false, false);
    }

    private (bool, bool) SurfaceFromEdge()
    {
        _startupHandler.OnStartup(_uiapp);
        return (false, false);
    }

    private (bool, bool) InsertMidPointsViaMouse()
    {
        _appInitializer.Initialize(_uiapp);
        return (false, false);
    }

    private (bool, bool) WarpSketch()
    {
        _runnable.Run(_uiapp);
        return (false, false);
    }

    /// <summary>
    /// The service's tuple is returned unchanged as the loop state.
    /// </summary>
    private (bool, bool) AddFace()
    {
        return _appStatus.GetStatus(_uiapp);
    }

    private (bool, bool) AddPointsToSketch()
    {
        return _flagProvider.GetFlags(_uiapp);
    }

    private (bool, bool) Start()
    {
        return _uiStateProvider.GetUiState(_uiapp);
    }

    /// <summary>
    /// Keeps the mode controller in step with the context's current mode before each dispatch.
    /// </summary>
    private void HandlePropertiesForKeyboardShortcut()
    {
        _modeController.SetMode(_toolContext.MainMode);
    }

    private void InitVariousTools()
    {
        _geometryHost.SetDocument(_doc);
        _selectionProvider.SetDocument(_uiDoc);
    }

    /// <summary>
    /// Segments are always cleared first and the edit is always finalized last. Dev mode converts
    /// the element's points into profile points for the segment manager, and non-dev mode attaches
    /// the profile editor and runs the tool command.
    /// </summary>
    private void prepareSegments(ITopographyElement toposolid, bool is_dev)
    {
        clearSegments();
        if (is_dev)
        {
            var points = toposolid.GetPoints().Select(createProfilePoint).ToList();
            _segmentManager.ConvertLines(points);
        }
        else
        {
            _profileEditor.Attach(_uiapp, toposolid);
            _toolCommandHandler.ExecuteCommand();
        }

        _profileEditor.FinalizeEdit();
    }

    private void clearSegments()
    {
        _segmentManager.Clear();
    }

    /// <summary>
    /// Each point is created in _doc with the flag true.
    /// </summary>
    private IProfilePoint createProfilePoint(XYZ point)
    {
        return _pointFactory.CreatePoint(_doc, point, true);
    }

    #endregion
}
