/*
 * Runs an interactive edit session for one alignment inside Revit, showing its vertex points,
 * control points and segments as temporary DirectShapes over the model. Start opens a
 * TransactionGroup, builds those shapes from LatestEnvAlignment, runs MainLoop, then rolls the
 * whole group back so the session's shapes and edits leave the document. While the loop runs,
 * MouseMove turns the cursor into a constrained point through GetPointAlongAxisOrPlane and
 * GetProjectionOnAxis and passes it to Update, which changes the model and calls
 * SynchronizationModel to realign shape geometry with it. The pick commands and Flip work on a
 * clone of LatestEnvAlignment and replace it, with a recorded AlignmentState, only after the
 * change is applied. Most methods open a Transaction only when the document is not already
 * modifiable, so they nest inside a caller's transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlignmentCreator.Common.Data.Entities;
using AlignmentData = AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.Core;
using AlignmentCreator.Common.Modes.Core.Handles;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.States.AlignmentStates;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Geometry;
using AlignmentCreator.Extensions;
using AlignmentCreator.MVVM.Views.UserControls.Panels;
using AlignmentCreator.MVVM.Views.UserControls.Panels.EditMode.MultiSelection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.DirectContext;
using AlignmentCreator.Common.Modes.EditMode.Data;
using AlignmentCreator.Geometry.GeometryCreation;
using AlignmentCreator.ViewsProcessing;
using AlignmentCreator.Visual;
using Autodesk.Revit.UI.Events;
using static AlignmentCreator.Geometry.GeometrySettings;
using static AlignmentCreator.Extensions.GeneralExtensions;

namespace AlignmentCreator.Common.Modes.EditMode.Management
{
    public partial class EditMode : BaseEditMode
    {
        /// <summary>
        /// Category id given to every DirectShape this class creates itself: the segment shapes and
        /// the temporary control-line shape in AddControlPoint.
        /// </summary>
        private const BuiltInCategory TemporaryShapeCategory = (BuiltInCategory)(-2001012);

        /// <summary>
        /// Static, so it is shared by every EditMode instance; starts at ShortCurveTolerance and is
        /// replaced by CalculateHandlesScale from the current view's window and zoom.
        /// </summary>
        public static double CurrentRadius = ShortCurveTolerance;
        /// <summary>
        /// Passed by ref to _styler.UpdateGuideLines, so the styler may replace this shape and the
        /// secondary one; RemoveEditModeElements deletes both.
        /// </summary>
        internal DirectShape PrimaryGuideShape;
        internal DirectShape SecondaryGuideShape;

        /// <summary>
        /// Kept parallel to Structure.Segments: SynchronizationModel gives the shape at index i the
        /// geometry of segment i, tops the list up when there are more segments and empties the
        /// geometry of any surplus shapes.
        /// </summary>
        internal List<DirectShape> SegmentShapes = new List<DirectShape>();

        /// <summary>
        /// Added to the projected cursor point in GetPointAlongAxisOrPlane, only when a gizmo arrow
        /// or vertex handle is dragged.
        /// </summary>
        private XYZ CursorOffset = new XYZ();

        /// <summary>
        /// Anchor that the axis and plane projections pass through; MouseMove passes it as the
        /// axisPlanePoint argument.
        /// </summary>
        private XYZ AxisPlanePoint = new XYZ();

        public EditModeOperation Operation = EditModeOperation.None;

        /// <summary>
        /// The two refreshers differ only in the three flags given to their constructors; the
        /// active one is refreshed after each command and on view activation.
        /// </summary>
        private SelectionFilters.SegmentInteriorFilter ActiveViewRefresher;

        private SelectionFilters.SegmentInteriorFilter InactiveViewRefresher;

        /// <summary>
        /// Marker graphics for control points: refreshed after each command, given bounding boxes
        /// for highlighted control points by SynchronizationModel and disposed in Stop.
        /// </summary>
        internal GuideMarkers GuideMarkerSet;

        /// <summary>
        /// Second DirectContext3D server; Start registers it next to the rendering server and
        /// unregisters both after the transaction group is rolled back.
        /// </summary>
        private DirectContextServer LineOverlayRegistration;
        public EditModeController _controller;
        public AlignmentElementsSelector _selector;
        public AlignmentStyler _styler;

        public EditModePanel _editModePanel;
        public EditModeControlPointPanel _selectedControlPointPanel;
        public EditModeVertexPanel _selectedVertexPanel;
        public EditModeSegmentPanel _selectedSegmentPanel;
        public EditModeFilterPanel _editModeFilterPanel;
        public EditModeMultiControlPointPanel _editModeMultiControlPointPanel;
        public EditModeMultiVertexPanel _editModeMultiVertexPanel;
        public EditModeMultiSegmentPanel _editModeMultiSegmentPanel;

        /// <summary>
        /// Passed to the gizmo arrows and vertex handles whenever Update repositions them.
        /// </summary>
        public List<IAlignmentElement> _currentSelectedElements = new List<IAlignmentElement>();

        /// <summary>
        /// Extra shapes queued for deletion; RemoveEditModeElements deletes them with the rest and
        /// then replaces this list with an empty one.
        /// </summary>
        public List<DirectShape> ElementsForRemoving = new List<DirectShape>();

        public bool _updateFieldAndGeometry = false;

        /// <summary>
        /// Upper bound on repetitions of each pick command, so the user can place or remove several
        /// items in a row; pressing Esc (OperationCanceledException) leaves the loop earlier.
        /// </summary>
        private int MaxOperationAttempts = 20;

        /// <summary>
        /// The refreshers and GuideMarkers are made before the panels, and the styler, selector and
        /// controller last; each of these receives this instance.
        /// </summary>
        public EditMode(Document doc) : base(doc, UIAlignmentModes.EditMode)
        {
            ActiveViewRefresher = new SelectionFilters.SegmentInteriorFilter(this, true, true, true);
            InactiveViewRefresher = new SelectionFilters.SegmentInteriorFilter(this, false, false, false);

            Operation = EditModeOperation.None;

            Doc = doc;
            UIDoc = new UIDocument(doc);
            GuideMarkerSet = new GuideMarkers(doc, this)
            {
                IsEnabled = true
            };
            // View information is collected here and again in Start, so it reflects the views open
            // at each of those moments.
            ViewInfoCollector.CollectViewInfos(UIDoc, null);


            VisualisationArrows = new GizmoArrows(doc);
            VertexHandles = new VertexHandles(doc);

            _editModePanel = new EditModePanel(doc, this);
            _selectedControlPointPanel = new EditModeControlPointPanel(doc, this);
            _selectedVertexPanel = new EditModeVertexPanel(doc, this);
            _selectedSegmentPanel = new EditModeSegmentPanel(doc, this);
            _editModeFilterPanel = new EditModeFilterPanel(this);
            _editModeMultiControlPointPanel = new EditModeMultiControlPointPanel(doc, this);
            _editModeMultiVertexPanel = new EditModeMultiVertexPanel(doc, this);
            _editModeMultiSegmentPanel = new EditModeMultiSegmentPanel(doc, this);
            _styler = new AlignmentStyler(doc, this);
            _selector = new AlignmentElementsSelector(doc, this);
            _controller = new EditModeController(doc, this);
        }

        /// <summary>
        /// Deletes every shape the session created for the given alignment, or for
        /// LatestEnvAlignment when none is given; does nothing if neither has a Structure.
        /// </summary>
        public void RemoveEditModeElements(AlignmentData.EnvAlignment envAlignment = null)
        {
            if (envAlignment is null)
                envAlignment = LatestEnvAlignment;

            if (envAlignment is null || envAlignment.Structure is null)
                return;

            // Collects vertex point shapes, control point shapes, both guide shapes, segment
            // shapes and queued extras into one list.
            var list = envAlignment.Structure.GetAllVertexPoints().Select<VertexPoint, DirectShape>(item => (DirectShape)item.Element).ToList();
            list.AddRange(envAlignment.Structure.ControlPoints.Select(item => (DirectShape)item.Element));
            list.Add(PrimaryGuideShape);
            list.Add(SecondaryGuideShape);
            list.AddRange(SegmentShapes);
            list.AddRange(ElementsForRemoving);
            // Drops nulls and deleted elements and keeps one entry per ElementId, so Doc.Delete
            // never receives the same id twice.
            list = list.Where(item => item?.IsValidObject == true)
                .GroupBy(item => item.Id)
                .Select(item => item.LastOrDefault()).ToList();

            if (CollectionUtilities.AnyItems(list))
            {
                // Deletion joins the caller's transaction when the document is already modifiable;
                // otherwise it runs in its own transaction committed just below.
                var element = new Transaction(Doc);

                if (!Doc.IsModifiable)
                    element.Start(ResourceStrings.Get(102795386));

                Doc.Delete(list.Select(item => item.Id).ToList());

                if (element.HasStarted())
                    element.Commit();
            }

            // SegmentShapes is not emptied here, so callers must drop its invalid entries
            // themselves, as Start does after this call.
            ElementsForRemoving = new List<DirectShape>();
        }

        /// <summary>
        /// Registers the rendering servers, prepares the shapes, runs MainLoop and then tears
        /// everything down in reverse order; everything after MainLoop returns is teardown.
        /// </summary>
        public override void Start()
        {
            var contextServer = new RenderingServer(Doc, true);
            DirectContext3dRegistration.RegisterServer(contextServer);

            LineOverlayRegistration = new DirectContextServer(Doc);
            DirectContext3dRegistration.RegisterServer(LineOverlayRegistration);


            ViewInfoCollector.CollectViewInfos(UIDoc, null);

            SetUIPanel(_editModePanel);


            // Later steps dereference LatestEnvAlignment.Structure directly, so an active
            // alignment state is required from here on.
            LatestEnvAlignment = AlignmentStatesManager.ActiveState?.EnvAlignment;

            // Every transaction committed during the session belongs to this group, and RollBack
            // at the end undoes them all together, removing the temporary shapes and any unsaved
            // edits from the document.
            using var transactionGroup = new TransactionGroup(Doc)
            {
                IsFailureHandlingForcedModal = false
            };

            transactionGroup.Start(ResourceStrings.Get(102795353));

            var transaction = new Transaction(Doc);

            if (!Doc.IsModifiable)
                transaction.Start(ResourceStrings.Get(102795310));

            // Order matters: label the panel, delete shapes left by an earlier session, unhide
            // edit elements, hide the alignment itself, choose the guide-line pattern and handle
            // scale, then create vertex shapes before control point shapes.
            CreateElementsIfRequired();
            RemoveEditModeElements();
            AlignmentFlags.UnhideElements(Doc, LatestEnvAlignment, true);
            HideAlignmentOnOpenedViews();
            UpdateGuideLinesPattern();
            CreateVertexPoints();
            CreateControlPoints();

            // RemoveEditModeElements just deleted these shapes but left them in the list, so
            // invalid entries are dropped before the list is topped up.
            SegmentShapes = SegmentShapes.Where(item => item?.IsValidObject == true).ToList();

            // Creates one shape per missing segment; for example three valid shapes and five
            // segments give two new shapes. A null result from CreateElement is still added, which
            // keeps indexes aligned with Segments.
            while (SegmentShapes.Count < LatestEnvAlignment.Structure.Segments.Count)
            {
                DirectShape directShape =
                    DirectShape.CreateElement(Doc, new ElementId(TemporaryShapeCategory));

                directShape?.SetName(AlignmentSetup.StatusTextSecondary);

                directShape?.SetPresentationType(true);

                SegmentShapes.Add(directShape);
            }

            if (transaction.HasStarted())
                transaction.Commit();

            // Gives the newly created segment shapes their geometry and colours and builds the
            // guide lines.
            SynchronizationModel(LatestEnvAlignment);


            // Subscribed only while MainLoop runs and removed right after it, so view switches
            // re-hide the alignment only during the session.
            UIDoc.Application.ViewActivated += OnViewActivated;

            MainLoop();

            UIDoc.Application.ViewActivated -= OnViewActivated;

            Stop();

            // Save is called before the rollback and Restore after it, so the view state captured
            // here is reapplied once the session's changes are undone.
            var viewNavigator = new ViewNavigator();

            viewNavigator.Save(UIDoc);

            transactionGroup.RollBack();

            viewNavigator.Restore();

            DirectContext3dRegistration.UnregisterServer(contextServer);
            DirectContext3dRegistration.UnregisterServer(LineOverlayRegistration);

            UIDoc?.RefreshActiveView();

            // When the UI is closing, no external event is raised for the next step.
            if (UIControlHandler.IsClosing)
                return;

            AlignmentSetup.SetExternalEventRequest(UIControlHandler.Instance.Raise());
        }


        /// <summary>
        /// Finds the UIView whose ViewId matches the active graphical view when no valid view is
        /// given; if none is found, CurrentRadius keeps its previous value.
        /// </summary>
        public void CalculateHandlesScale(UIView uiView = null)
        {
            if (uiView?.IsValidObject != true)
            {
                if (UIDoc?.ActiveGraphicalView?.IsValidObject != true)
                    return;

                uiView = UIDoc.GetOpenUIViews().FirstOrDefault(item => item.ViewId.Equals(UIDoc.ActiveGraphicalView.Id));
            }

            if (uiView?.IsValidObject != true)
                return;

            CurrentRadius = ShapeCreator.CalculateRadius(uiView.GetWindowRectangle(), uiView.GetZoomCorners());
        }

        /// <summary>
        /// Only sets the panel's alignment name: with no instance, or an instance whose element is
        /// invalid, isValidObject is null or false and the pending message is shown; otherwise the
        /// factory's name for the instance is shown.
        /// </summary>
        private void CreateElementsIfRequired()
        {
            NotifyingViewModel viewModel = _editModePanel.ViewModel;

            var instance = LatestEnvAlignment?.Instance;

            var isValidObject = instance is null ? null : AlignmentFactory.Element(instance)?.IsValidObject;

            viewModel.CurrentAlignmentName = isValidObject != true
                ? AlignmentSetup.PendingMessage
                : (instance is null ? null : AlignmentFactory.Name(instance));
        }

        /// <summary>
        /// Hides the alignment's own element in every opened view so that only the edit shapes
        /// show; the list holds a null entry when there is no instance.
        /// </summary>
        private void HideAlignmentOnOpenedViews()
        {
            var transaction = new Transaction(Doc);

            if (!Doc.IsModifiable)
                transaction.Start(ResourceStrings.Get(102796718));

            if (UIDoc is not null)
            {
                var instance = LatestEnvAlignment?.Instance;

                var visibleElements = new List<Element>();
                visibleElements.Add(instance is null ? null : AlignmentFactory.Element(instance));

                UIDoc.HideElementsOnOpenedViews(visibleElements);
            }

            if (transaction.HasStarted())
                transaction.Commit();
        }

        /// <summary>
        /// A newly activated view has not had the alignment hidden yet, so it is hidden again and
        /// the edit elements unhidden, all within one transaction when needed.
        /// </summary>
        private void OnViewActivated(object sender, ViewActivatedEventArgs e)
        {
            var transaction = new Transaction(Doc);

            if (!Doc.IsModifiable)
                transaction.Start(ResourceStrings.Get(102795312));

            // Because this handler's transaction is already running, the one inside
            // HideAlignmentOnOpenedViews is not started.
            HideAlignmentOnOpenedViews();
            AlignmentFlags.UnhideElements(Doc, LatestEnvAlignment, false);

            ActiveViewRefresher?.UpdateSelectionFilters();

            if (transaction.HasStarted())
                transaction.Commit();
        }

        private void UpdateGuideLinesPattern()
        {
            // The line pattern is chosen from the total trajectory length, and the handle scale is
            // then recomputed for the active view.
            _styler.GuideLinesPatternElement =
                VisualStyleCreator.GetGuideLineStylesPattern(Doc, LatestEnvAlignment.Structure.TrajectoryLength);
            CalculateHandlesScale();
        }


        /// <summary>
        /// Creates a shape for each control point and stores its plan position: a point with
        /// elevation 3 is drawn at (x, y, 3) while its Position is saved as (x, y, 0), leaving the
        /// height to GetElevation.
        /// </summary>
        public void CreateControlPoints()
        {
            foreach (var controlPoint in LatestEnvAlignment.Structure.ControlPoints)
            {
                // Clears highlight state left from earlier edits before the shapes are drawn.
                controlPoint.IsHighlighted = false;

                var elevation = controlPoint.GetElevation();

                var oldPosition = controlPoint.Position.Flat(elevation);

                controlPoint.Position = oldPosition.Flat(0d);

                _styler?.CreateControlPoint(controlPoint, oldPosition, true);
            }
        }

        /// <summary>
        /// Creates shapes for interior base vertices and all user vertices. The first and last base
        /// vertices get no shape of their own and reuse their neighbour's element: with five base
        /// vertices, shapes are made for indexes 1 to 3, index 0 shares index 1's shape and index 4
        /// shares index 3's.
        /// </summary>
        public void CreateVertexPoints()
        {
            var transaction = new Transaction(Doc);

            if (!Doc.IsModifiable)
                transaction.Start(ResourceStrings.Get(102795292));

            // With fewer than three base vertices the loop does not run, so no base vertex gets a
            // shape.
            for (var j = 1; j < LatestEnvAlignment.Structure.BaseVertexPoints.Count - 1; j++)
            {
                _styler?.CreateBaseVertexPoint(LatestEnvAlignment.Structure.BaseVertexPoints[j]);

                if (j.Equals(1))
                    LatestEnvAlignment.Structure.BaseVertexPoints[j - 1].Element = LatestEnvAlignment.Structure.BaseVertexPoints[j].Element;

                if (j.Equals(LatestEnvAlignment.Structure.BaseVertexPoints.Count - 2))
                    LatestEnvAlignment.Structure.BaseVertexPoints[j + 1].Element = LatestEnvAlignment.Structure.BaseVertexPoints[j].Element;
            }

            foreach (var userVertexPoint in LatestEnvAlignment.Structure.UserVertexPoints)
                _styler?.CreateUserVertexPoint(userVertexPoint);

            if (transaction.HasStarted())
                transaction.Commit();
        }

        /// <summary>
        /// Ctrl without Shift appends the current selection to the new one, changing the passed
        /// newSelectedElements list; any other key combination keeps only the new selection.
        /// Duplicates by Guid are then collapsed, keeping the last occurrence.
        /// </summary>
        public List<IAlignmentElement> UnionSelection(List<IAlignmentElement> currentSelectedElements,
            List<IAlignmentElement> newSelectedElements, bool isCtrlPressed, bool isShiftPressed)
        {
            if (isCtrlPressed && !isShiftPressed)
                newSelectedElements.AddRange(currentSelectedElements);

            var selectedElements = newSelectedElements
                .GroupBy(item => item.Guid)
                .Select(item => item.LastOrDefault())
                .ToList();

            return selectedElements;
        }

        /// <summary>
        /// Clears the programmatic-Esc flag and disposes marker graphics; Start calls this once
        /// MainLoop returns, before the rollback.
        /// </summary>
        public override void Stop()
        {
            UIControlHandler.EscSentProgrammatically = false;

            GuideMarkerSet?.DisposeGraphics();
        }

        /// <summary>
        /// Finds the segment shape whose comments parameter, written by SynchronizationModel with
        /// the segment's first and last base guids, lists only guids found in the current segment's
        /// BaseGuids. Returns null when no segment is selected or nothing matches; Guid.Parse
        /// throws on text that is not a guid.
        /// </summary>
        public DirectShape GetSegmentDirectShape()
        {
            DirectShape? directShape = null;

            if (_controller._segmentInstance is not null)
                foreach (var element in SegmentShapes.Where(item =>
                    item?.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS) != null))
                {
                    var stringIds = element?.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)
                        ?.AsValueString()
                        .Split(';')
                        .Select(Guid.Parse).ToList()!;

                    if (stringIds.All(item => _controller._segmentInstance.BaseGuids.Contains(item)))
                    {
                        directShape = element;
                        break;
                    }
                }

            return directShape;
        }

        /// <summary>
        /// Handles one drag step: converts the cursor to a world point, constrains it with
        /// GetPointAlongAxisOrPlane, then moves a single point, the selected segments, or every
        /// selected control point by the same offset.
        /// </summary>
        public void MouseMove(AlignmentData.EnvAlignment envAlignment, UIView uiView, Element gizmoArrowOrHandle,
            System.Windows.Point cursorPosition)
        {
            var location = uiView?.IsValidObject;
            if (location != true)
                return;

            var cursorPoint = GeometryHelpers.ScreenToWorldPoint(Doc, uiView, cursorPosition, null);

            if (cursorPoint is null)
                return;

            bool verticalMoveControlPoint;
            var globalPoint = GetPointAlongAxisOrPlane(envAlignment, cursorPoint, AxisPlanePoint,
                out var alignmentElement, out verticalMoveControlPoint, gizmoArrowOrHandle);

            // A null point means the constraint could not be solved for this view, so the step is
            // skipped.
            if (globalPoint is null)
                return;
            var translation = new XYZ();

            // The translation is measured before Update moves the point; for example a point at
            // (0,0,0) dragged to (2,1,0) gives (2,1,0), which is then applied to the other
            // selected control points.
            if (alignmentElement is ControlPoint or VertexPoint
                && alignmentElement?.GetElement()?.IsValidObject == true)
            {
                if (alignmentElement is not null)
                    translation = globalPoint.Subtract(alignmentElement.GetPosition());

                // Passes AlignmentGeometryOperations.None with isMouseMove true, so drag steps
                // record no undo state and skip the segment rebuild in SynchronizationModel.
                Update(envAlignment, globalPoint, alignmentElement, AlignmentGeometryOperations.None,
                    verticalMoveControlPoint, true);
            }
            else if (_selector.IsSegment(_controller.SelectedDirectShape) && gizmoArrowOrHandle?.IsValidObject == true)
            {
                // Starts with the single selected segment and switches to the whole
                // multi-selection only when more than one element is selected, filter mode is off
                // and every selected element is a segment.
                var segments = new List<AlignmentSegment>() {_controller._segmentInstance};

                if (_controller.MultiSelectedElements.Count > 1
                    && UIControlHandler.ViewModel.IsFilterEditModeActive == false
                    && _controller.MultiSelectedElements.All(item => item is AlignmentSegment)
                    && _controller._segmentInstance is not null)
                    segments = _controller.MultiSelectedElements.Cast<AlignmentSegment>().ToList();


                UpdateSegment(envAlignment, segments, globalPoint, gizmoArrowOrHandle);
            }

            // Group moves need more than one selected element, filter mode off and every selected
            // element a control point; the dragged one is excluded because Update already moved
            // it.
            if (_controller.MultiSelectedElements.Count > 1
                && UIControlHandler.ViewModel.IsFilterEditModeActive == false)
                if (_controller.MultiSelectedElements.All(item => item is ControlPoint)
                    && _controller._controlPointInstance is not null)
                {
                    var controlPoints = envAlignment.Structure.ControlPoints
                        .Where(item => _controller.MultiSelectedElements.Cast<ControlPoint>()
                            .Any(selectedControlPoint => item.Guid.Equals(selectedControlPoint.Guid)))
                        .Where(item => !item.Guid.Equals(_controller._controlPointInstance.Guid)).ToList();

                    // Each other control point is shifted by the primary point's offset; a point
                    // at (5,5,0) with translation (2,1,0) goes to (7,6,0).
                    foreach (var controlPoint in controlPoints)
                        Update(envAlignment, controlPoint.Position.Add(translation), controlPoint,
                            AlignmentGeometryOperations.None, verticalMoveControlPoint, false);
                }
        }

        /// <summary>
        /// Maps a gizmo arrow name to its world axis (top Z, right X, front Y); vertex handles and
        /// unmatched elements give Z.
        /// </summary>
        private XYZ GetAxisDirection(Element elementDS)
        {
            var revitPoint = XYZ.BasisZ;

            if (VisualisationArrows != null && _selector.IsGizmoArrow(elementDS))
            {
                if (elementDS.Name.Equals(VisualisationArrows.GizmoTopArrowName))
                    revitPoint = XYZ.BasisZ;
                else if (elementDS.Name.Equals(VisualisationArrows.GizmoRightArrowName))
                    revitPoint = XYZ.BasisX;
                else if (elementDS.Name.Equals(VisualisationArrows.GizmoFrontArrowName))
                    revitPoint = XYZ.BasisY;
            }
            else if (VertexHandles != null && _selector.IsVertexHandle(elementDS)) revitPoint = XYZ.BasisZ;

            return revitPoint;
        }

        /// <summary>
        /// With a valid gizmo arrow or handle, projects the cursor onto that arrow's axis and
        /// targets the controller's current control point or vertex point; without one, the target
        /// comes from the selected shape and the cursor is placed on a horizontal plane (control
        /// point) or the Z axis (vertex point).
        /// </summary>
        public XYZ GetPointAlongAxisOrPlane(AlignmentData.EnvAlignment envAlignment,
            XYZ cursorRevitPoint,
            XYZ axisPlanePoint, out IAlignmentElement alignmentElement, out bool verticalMoveControlPoint,
            Element gizmoArrowOrHandle = null)
        {
            alignmentElement = null;
            verticalMoveControlPoint = false;
            if (gizmoArrowOrHandle?.IsValidObject == true)
            {
                if (VisualisationArrows != null && _selector.IsGizmoArrow(gizmoArrowOrHandle))
                {
                    if (_selector.IsTopGizmoArrow(gizmoArrowOrHandle))
                    {
                        cursorRevitPoint = GetProjectionOnAxis(cursorRevitPoint, XYZ.BasisZ, axisPlanePoint);
                        // Only the top arrow sets this flag, which makes Update raise or lower the
                        // control point's vertices instead of moving it in plan.
                        verticalMoveControlPoint = true;
                    }
                    else if (_selector.IsRightGizmoArrow(gizmoArrowOrHandle))
                    {
                        cursorRevitPoint = GetProjectionOnAxis(cursorRevitPoint, XYZ.BasisX, axisPlanePoint);
                    }
                    else if (_selector.IsFrontGizmoArrow(gizmoArrowOrHandle))
                    {
                        cursorRevitPoint = GetProjectionOnAxis(cursorRevitPoint, XYZ.BasisY, axisPlanePoint);
                    }

                    alignmentElement = _controller._controlPointInstance;
                }
                else if (VertexHandles != null && _selector.IsVertexHandle(gizmoArrowOrHandle))
                {
                    cursorRevitPoint = GetProjectionOnAxis(cursorRevitPoint, XYZ.BasisZ, axisPlanePoint);
                    alignmentElement = _controller._vertexPointInstance;
                }

                // The offset is applied only in the gizmo branch; if the element is neither arrow
                // nor handle, alignmentElement stays null and only the offset is added.
                cursorRevitPoint = cursorRevitPoint?.Add(CursorOffset);
            }
            else
            {
                alignmentElement = envAlignment.Structure?.GetElement(_controller.SelectedDirectShape);

                // The view-direction ray through the cursor meets a horizontal plane through the
                // anchor, so control points move only in plan.
                if (alignmentElement is ControlPoint)
                    cursorRevitPoint =
                        GeometryHelpers.LinePlaneIntersection(cursorRevitPoint,
                            UIDoc.ActiveGraphicalView.ViewDirection, XYZ.BasisZ, AxisPlanePoint);
                else if (alignmentElement is VertexPoint)
                    cursorRevitPoint = GetProjectionOnAxis(cursorRevitPoint, XYZ.BasisZ, AxisPlanePoint);
            }

            return cursorRevitPoint;
        }

        /// <summary>
        /// Intersects the view ray through the cursor with a plane through axisPoint that contains
        /// the axis, then copies only the axis coordinate from that intersection. Returns null when
        /// there is no intersection; for any other axis the cursor point is returned unchanged.
        /// </summary>
        public XYZ GetProjectionOnAxis(XYZ cursorRevitPoint, XYZ axis, XYZ axisPoint)
        {
            XYZ? result;

            if (axis.IsAlmostEqualTo(XYZ.BasisZ))
            {
                // For Z the plane normal is the view direction flattened to horizontal, a vertical
                // plane facing the viewer; with axisPoint (4,2,1) and intersection (4.3,2.1,7) the
                // result is (4,2,7).
                var intersectionPoint = GeometryHelpers.LinePlaneIntersection(cursorRevitPoint,
                    UIDoc.ActiveGraphicalView.ViewDirection,
                    UIDoc.ActiveGraphicalView.ViewDirection.Flat(0d), axisPoint);
                if (intersectionPoint is null)
                    return null;
                cursorRevitPoint = new XYZ(axisPoint.X, axisPoint.Y, intersectionPoint.Z);
            }
            else if (axis.IsAlmostEqualTo(XYZ.BasisX))
            {
                // Zeroing the X part of the view direction gives a normal perpendicular to the X
                // axis, so the plane contains the X direction and only X is taken from the
                // intersection.
                var planeNormal = new XYZ(0,
                    UIDoc.ActiveGraphicalView.ViewDirection.Y,
                    UIDoc.ActiveGraphicalView.ViewDirection.Z);
                var intersectionPoint = GeometryHelpers.LinePlaneIntersection(cursorRevitPoint,
                    UIDoc.ActiveGraphicalView.ViewDirection, planeNormal, axisPoint);

                if (intersectionPoint is null)
                    return null;

                cursorRevitPoint = new XYZ(intersectionPoint.X, axisPoint.Y, axisPoint.Z);
            }
            else if (axis.IsAlmostEqualTo(XYZ.BasisY))
            {
                // Same construction for Y: the normal has no Y part, and only the intersection's Y
                // is kept.
                var planeNormal = new XYZ(UIDoc.ActiveGraphicalView.ViewDirection.X,
                    0, UIDoc.ActiveGraphicalView.ViewDirection.Z);

                var intersectionPoint = GeometryHelpers.LinePlaneIntersection(cursorRevitPoint,
                    UIDoc.ActiveGraphicalView.ViewDirection, planeNormal, axisPoint);

                if (intersectionPoint is null)
                    return null;

                cursorRevitPoint = new XYZ(axisPoint.X, intersectionPoint.Y, axisPoint.Z);
            }

            result = cursorRevitPoint;

            return result;
        }

        /// <summary>
        /// Makes shapes match the model in three passes: vertex point shapes, control point shapes
        /// (dropping user vertices that have lost their curve), then, except during drags, segment
        /// shapes and guide lines. Any exception ends the remaining passes silently, but work
        /// already done is still committed.
        /// </summary>
        public void SynchronizationModel(AlignmentData.EnvAlignment envAlignment,
            bool updateGuideLines = true, bool isMouseMove = false)
        {
            if (envAlignment is null)
                return;

            var transaction = new Transaction(Doc);

            if (!Doc.IsModifiable)
                transaction.Start(ResourceStrings.Get(102795743));

            try
            {
                var vertexPoints = envAlignment.Structure.GetAllVertexPoints();

                foreach (var vertexPoint in vertexPoints)
                {
                    var isValidObject = vertexPoint?.Element?.IsValidObject;
                    if (isValidObject != true)
                        continue;
                    var ds = vertexPoint.Element;
                    var vertexRealPosition = ds?.GetCenter();

                    if (vertexRealPosition is null)
                        continue;

                    // A shape is rebuilt only when its centre no longer matches the model
                    // position, avoiding needless geometry writes.
                    if (vertexRealPosition.IsAlmostEqualTo(vertexPoint.Position)) 
                        continue;

                    var categoryId = ElementId.InvalidElementId;

                    // Base vertices use the lime style and user vertices dark red; the style's
                    // element id becomes the point's category only when that element is valid,
                    // otherwise InvalidElementId is used.
                    var linkStylesHandles =
                        vertexPoint.IsBaseVertex
                            ? AlignmentSetup.LimeLineStyle
                            : AlignmentSetup.DarkRedLineStyle;

                    isValidObject = linkStylesHandles.Item2?.IsValidObject;
                    if (isValidObject == true)
                        categoryId = linkStylesHandles.Item2.Id;

                    var centerPoint = vertexPoint.Position.CreatePoint(categoryId,
                        AlignmentStyler.BaseVertexSize);

                    if (vertexPoint.Element is not null)
                        DirectShapeGeometry.Link(vertexPoint.Element, new List<GeometryObject> {centerPoint});
                }

                var nodeControlPointsToUpdate = new List<VertexPoint>();

                foreach (var controlPoint in envAlignment.Structure.ControlPoints)
                {
                    var isValidObject = controlPoint?.Element?.IsValidObject;
                    if (isValidObject != true)
                        continue;
                    var ds = controlPoint.Element;
                    var controlPointRealPosition = ds?.GetCenter();

                    if (controlPointRealPosition is null)
                        continue;

                    var realElevation = controlPoint.GetElevation();

                    // The model keeps control points at z = 0, so the expected shape centre is
                    // rebuilt from the elevation before comparing.
                    var flatPosition = controlPoint.Position.Flat(realElevation);

                    if (!controlPointRealPosition.IsAlmostEqualTo(flatPosition))
                    {
                        var centerPoint = flatPosition.CreatePoint(ElementId.InvalidElementId,
                            AlignmentStyler.ControlPointSize);

                        if (controlPoint.Element is not null)
                            DirectShapeGeometry.Link(controlPoint.Element, new List<GeometryObject> {centerPoint});
                    }

                    var betweenUserVertexPoints = envAlignment.Structure.GetUserVertexPointsBetweenBase(
                        controlPoint.BaseVertexPoints);

                    // A control point with no associated curve cannot keep user vertices between
                    // its base vertices, so those vertices are gathered for removal.
                    var isNeedRemove = betweenUserVertexPoints.Any() && controlPoint.AssociatedCurve is null;

                    if (isNeedRemove)
                        nodeControlPointsToUpdate.AddRange(betweenUserVertexPoints);
                }

                // Removal from UserVertexPoints happens before the base-vertex filter below, while
                // shape deletion applies only to entries that are not base vertices.
                foreach (var node in nodeControlPointsToUpdate)
                    envAlignment.Structure?.UserVertexPoints?.Remove(node);

                nodeControlPointsToUpdate = nodeControlPointsToUpdate
                    .Where(item => item.IsBaseVertex != true).ToList();

                if (CollectionUtilities.AnyItems(nodeControlPointsToUpdate))
                    Doc?.Delete(nodeControlPointsToUpdate.Select(item => item.ElementId).ToList());

                // Drag calls skip this part, so segment shapes and guide lines are not rebuilt
                // while the mouse moves.
                if (!isMouseMove)
                {
                    var editModeSegments = SegmentShapes
                        .Where(item => item?.IsValidObject == true).ToList();

                    SegmentShapes = editModeSegments;

                    // Tops SegmentShapes up so the index loop below can address one shape per
                    // segment.
                    while (SegmentShapes.Count < envAlignment.Structure.Segments.Count)
                    {
                        var directShape =
                            DirectShape.CreateElement(Doc,
                                new ElementId(TemporaryShapeCategory));

                        directShape?.SetName(AlignmentSetup.StatusTextSecondary);

                        directShape?.SetPresentationType(true);

                        SegmentShapes.Add(directShape);
                    }

                    for (var segmentIndex = 0; segmentIndex < envAlignment.Structure.Segments.Count;
                         segmentIndex++)
                    {
                        // Segments with no matching trajectory curve keep their shape and colour
                        // unchanged.
                        var trajectoryCurve = envAlignment.Structure?.TrajectoryCurves?.FirstOrDefault(item =>
                            item.Guid.Equals(envAlignment.Structure.Segments[segmentIndex]
                                .TrajectoryCurveGuid));

                        if (trajectoryCurve is null)
                            continue;

                        // Green is the default; arcs use red and Hermite splines orange, each only
                        // when that style's element is valid, otherwise green stays.
                        var styleTuple = AlignmentSetup.GreenLineStyle;

                        if (trajectoryCurve.Curve is Arc)
                            if (AlignmentSetup.RedLineStyle.Item2?.IsValidObject == true)
                                styleTuple = AlignmentSetup.RedLineStyle;

                        if (trajectoryCurve.Curve is HermiteSpline)
                            if (AlignmentSetup.OrangeLineStyle.Item2?.IsValidObject == true)
                                styleTuple = AlignmentSetup.OrangeLineStyle;

                        var overrideGraphicSettings = new OverrideGraphicSettings();

                        // A highlighted segment is drawn blue; otherwise it takes the style
                        // colour.
                        overrideGraphicSettings.SetProjectionLineColor(envAlignment.Structure
                            .Segments[segmentIndex].IsHighlighted
                            ? AlignmentSetup.BlueColor
                            : styleTuple.Item1);


                        UIDoc?.SetOverrideGraphicsOnOpenedViews(SegmentShapes[segmentIndex],
                            overrideGraphicSettings, false);

                        // Stores the style colour even when the segment is shown highlighted blue.
                        envAlignment.Structure.Segments[segmentIndex].DefaultColor =
                            styleTuple.Item1;

                        var geometryObjects = _styler?.RebuildingCurves(envAlignment.Structure
                            .Segments[segmentIndex].Curves, _styler._segmentOffsetFactor);


                        var property = SegmentShapes[segmentIndex]
                            .get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

                        // Writes the first and last base guid into the comments parameter;
                        // GetSegmentDirectShape reads this value back to find a segment's shape.
                        property?.Set(string.Join(ResourceStrings.Get(102795685),
                            envAlignment.Structure.Segments[segmentIndex].BaseGuids.First().ToString(),
                            envAlignment.Structure.Segments[segmentIndex].BaseGuids.Last().ToString()));

                        if (SegmentShapes[segmentIndex] is not null)
                            DirectShapeGeometry.Link(SegmentShapes[segmentIndex], geometryObjects);
                        envAlignment.Structure.Segments[segmentIndex].Element =
                            SegmentShapes[segmentIndex];
                    }


                    // Surplus shapes get empty geometry instead of being deleted, so they stay in
                    // the list for reuse when the segment count grows again.
                    if (SegmentShapes.Count > envAlignment.Structure.Segments.Count)
                        try
                        {
                            var oldDSs = SegmentShapes
                                .Skip(envAlignment.Structure.Segments.Count).Where(item => item is not null);

                            foreach (var item in oldDSs)
                                DirectShapeGeometry.Link(item, new List<GeometryObject>());
                        }
                        catch
                        {
                            // ignore
                        }

                    if (updateGuideLines)
                        _styler?.UpdateGuideLines(envAlignment, ref PrimaryGuideShape, ref SecondaryGuideShape);
                }
            }
            catch (Exception)
            {
            }

            if (transaction.HasStarted())
                transaction.Commit();

            // Runs after the commit: marker boxes for highlighted control points are placed at
            // their elevated positions.
            foreach (var controlPoint in envAlignment.Structure.ControlPoints
                         .Where(item => item?.IsHighlighted is true))
            {
                var ozPosition = controlPoint.GetElevation();
                var position = controlPoint.Position.Flat(ozPosition);

                GuideMarkerSet?.UpdateBoundingBox(controlPoint.Guid, position);
            }
        }

        /// <summary>
        /// Deletes every non-null segment shape, ignoring failures, and empties the list so the
        /// next SynchronizationModel call creates fresh shapes.
        /// </summary>
        public void ClearSegmentsDirectShapes()
        {
            var transaction = new Transaction(Doc);

            if (!Doc.IsModifiable)
                transaction.Start(ResourceStrings.Get(102795709));

            try
            {
                var idList = SegmentShapes.Where(item => item is not null)
                    .Select(item => item.Id).ToList();

                Doc.Delete(idList);
            }
            catch
            {
                // ignore
            }

            SegmentShapes = new List<DirectShape>();

            if (transaction.HasStarted())
                transaction.Commit();
        }

        /// <summary>
        /// Applies a new position to one element, synchronises shapes, repositions gizmo or
        /// handles, refreshes panel fields and, for any operation other than None, records an undo
        /// state and makes envAlignment the latest. Errors roll back the transaction this method
        /// started and are otherwise swallowed.
        /// </summary>
        public void Update(AlignmentData.EnvAlignment envAlignment, XYZ newPosition,
            IAlignmentElement alignmentElement, AlignmentGeometryOperations operation,
            bool verticalMoveControlPoint = false, bool isMouseMove = false, bool updateGizmo = true,
            bool updateUI = true)
        {
            Transaction transaction = null;
            try
            {
                if (envAlignment is null)
                    return;

                transaction = new Transaction(Doc);

                if (!Doc.IsModifiable)
                    transaction.Start(ResourceStrings.Get(102795743));

                // Every vertex point within SamePositionTolerance of the moved one in plan gets
                // the new Z, so stacked vertices keep one elevation; the list is deduplicated by
                // Guid because the moved point is also added explicitly.
                if (alignmentElement is VertexPoint outputVertexPoint)
                {
                    var nearbyNodes = envAlignment.Structure.GetAllVertexPoints()
                        .Where(item => outputVertexPoint.Position.Flat(0d).DistanceTo(item.Position.Flat(0d)) <=
                                       SamePositionTolerance).ToList();

                    nearbyNodes.Add(outputVertexPoint);

                    foreach (var point in nearbyNodes.GroupBy(item => item.Guid).Select(item => item.LastOrDefault()))
                        point.SetElevation(newPosition.Z);

                    envAlignment.Structure?.RebuildAlignment();
                }
                else if (alignmentElement is ControlPoint outputControlPoint)
                {
                    if (verticalMoveControlPoint)
                    {
                        // A vertical drag shifts every base vertex and every user vertex between
                        // them by the same amount: centre Z 10 and new Z 12.5 raise each by 2.5.
                        var difference = newPosition.Z - outputControlPoint.GetCenter().Z;
                        var points = new List<VertexPoint>();
                        points.AddRange(outputControlPoint.BaseVertexPoints);
                        points.AddRange(
                            envAlignment.Structure.GetUserVertexPointsBetweenBase(outputControlPoint.BaseVertexPoints));

                        foreach (var vertexPoint in points.GroupBy(item => item.Guid)
                                     .Select(item => item.LastOrDefault()))
                            vertexPoint.SetElevation(vertexPoint.Position.Z + difference);
                    }
                    else
                    {
                        envAlignment.Structure?.ChangeControlPointPosition(outputControlPoint, newPosition);
                    }
                }

                SynchronizationModel(envAlignment, true, isMouseMove);


                // With no element the segment gizmo is shown at the segment centre if a valid
                // segment is selected, and vertex handles are removed.
                if (alignmentElement is null)
                {
                    var segment = _controller?._segmentInstance?.Element?.IsValidObject;
                    if (segment == true)
                    {
                        VisualisationArrows?.Update(_controller?._segmentInstance?.GetCenter(),
                            _controller, _currentSelectedElements, true, isMouseMove);

                        VertexHandles?.Delete();
                    }
                }
                else if (alignmentElement is ControlPoint point && updateGizmo)
                {
                    var ozItem = point.GetElevation();

                    var positionElement = point.Position.Flat(ozItem);

                    VisualisationArrows?.Update(positionElement, _controller,
                        _currentSelectedElements, false, isMouseMove);
                }
                else if (alignmentElement is VertexPoint vertexPoint)
                {
                    var segment = _controller?._segmentInstance?.Element?.IsValidObject;
                    if (segment == true)
                    {
                        VisualisationArrows?.Update(_controller?._segmentInstance?.GetCenter(),
                            _controller, _currentSelectedElements, true, isMouseMove);

                        VertexHandles?.Delete();
                    }
                    else if (!CollectionUtilities.AnyItems(_controller.ElementsAfterSelection))
                    {
                        VertexHandles?.Update(vertexPoint, _currentSelectedElements);
                    }
                    else
                    {
                        VertexHandles?.Delete();
                    }
                }

                // Callers moving several points pass updateUI false for all but one, so the panel
                // shows only one element's values.
                if (updateUI)
                {
                    if (alignmentElement is VertexPoint outputVertexPointToControl)
                    {
                        _selectedVertexPanel?.UpdateVertexElevationField(outputVertexPointToControl.Position.Z);

                        _selectedVertexPanel?.UpdateVerticalArcRadiusField(outputVertexPointToControl.CurveParameters
                            .TransitionCreationOptions.Radius);

                        _selectedVertexPanel?.UpdateStationField(outputVertexPointToControl.Station);
                    }
                    else if (alignmentElement is ControlPoint outputControlPoint) _selectedControlPointPanel
                        ?.UpdateArcRadiusField(outputControlPoint.CurveParameters.TransitionCreationOptions.Radius);
                }

                // Mouse drags pass None and therefore add no undo state and leave
                // LatestEnvAlignment as it was.
                if (!operation.Equals(AlignmentGeometryOperations.None))
                {
                    AlignmentStatesManager.Add(Doc, new AlignmentState(envAlignment, operation));
                    LatestEnvAlignment = envAlignment;
                }

                if (transaction.HasStarted())
                    transaction.Commit();
            }
            catch
            {
                // Rolls back only a transaction opened here; inside a caller's transaction the
                // partial changes remain for the caller to handle.
                if (transaction?.GetStatus() == TransactionStatus.Started)
                    transaction.RollBack();
            }
        }

        /// <summary>
        /// Selection filter callback: accepts a picked point only if its station on the alignment
        /// has no vertex yet; the reference is ignored.
        /// </summary>
        private bool IsStationWithoutVertex(Reference reference, XYZ point)
        {
            var station = LatestEnvAlignment.Structure.GetStationByPoint(point, out _);

            return !LatestEnvAlignment.Structure.IsVertexExists(station);
        }

        /// <summary>
        /// Lets the user place up to MaxOperationAttempts new user vertices on segment shapes. Each
        /// attempt edits a clone, so a rejected pick leaves LatestEnvAlignment untouched; Esc ends
        /// the loop and the finally block runs after every attempt.
        /// </summary>
        public void AddNewVertexPoint()
        {
            for (var i = 0; i < MaxOperationAttempts; i++)
            {
                _editModePanel?.EnableAddVertexPointOperation();
                AlignmentData.EnvAlignment? envAlignmentDataCopy = null;

                try
                {
                    envAlignmentDataCopy = LatestEnvAlignment?.Clone();

                    UIDoc?.SetGraphicalView();
                    var point = UIDoc.Selection.PickObject(ObjectType.PointOnElement,
                        new SelectionFilters.DirectShapeSelectionFilter(Doc, SegmentShapes,
                            IsStationWithoutVertex), Localizer.GetLocalizedText(ResourceStrings.Get(102795678)));

                    // Compares plan coordinates rounded to three decimals, so 12.3456 and 12.3464
                    // both become 12.346 and count as the same spot.
                    if (envAlignmentDataCopy.Structure.GetAllVertexPoints().Any(item =>
                            Math.Round(item.Position.X, 3).Equals(Math.Round(point.GlobalPoint.X, 3)) &&
                            Math.Round(item.Position.Y, 3).Equals(Math.Round(point.GlobalPoint.Y, 3))))
                    {
                        UIControlHandler.Window?.Disable();
                        TaskDialog.Show(Localizer.GetLocalizedText(ResourceStrings.Get(102794288)),
                            Localizer.GetLocalizedText(ResourceStrings.Get(102795641)));
                        UIControlHandler.Window?.Enable();
                        // The dialog has already informed the user; the bare exception is
                        // swallowed by the general catch and the next attempt starts.
                        throw new Exception();
                    }

                    // Only the out trajectory curve is used here; a null curve means the point
                    // lies on no curve and the attempt is rejected.
                    envAlignmentDataCopy.Structure.GetStationByPoint(point.GlobalPoint, out var trajectoryCurve);

                    if (trajectoryCurve is not null)
                    {
                        var newVertexPoint = envAlignmentDataCopy.Structure?.AddVertexPoint(trajectoryCurve,
                            point.GlobalPoint, null, true);

                        if (newVertexPoint is null)
                        {
                            _controller.SelectedDirectShape = null;
                            UIControlHandler.Window?.Disable();
                            TaskDialog.Show(Localizer.GetLocalizedText(ResourceStrings.Get(102794288)),
                                Localizer.GetLocalizedText(ResourceStrings.Get(102795561)));
                            UIControlHandler.Window?.Enable();

                            throw new Exception();
                        }

                        _styler?.CreateUserVertexPoint(newVertexPoint);

                        // The clone is synchronised before it becomes the latest state, so the new
                        // vertex shape and segments already match it.
                        SynchronizationModel(envAlignmentDataCopy);
                        _controller.SelectedDirectShape = null;
                        AlignmentStatesManager.Add(Doc,
                            new AlignmentState(envAlignmentDataCopy, AlignmentGeometryOperations.AddVertexPoint));
                        LatestEnvAlignment = envAlignmentDataCopy;
                    }
                    else
                    {
                        _controller.SelectedDirectShape = null;
                        UIControlHandler.Window?.Disable();
                        TaskDialog.Show(Localizer.GetLocalizedText(ResourceStrings.Get(102794288)),
                            Localizer.GetLocalizedText(ResourceStrings.Get(102795561)));
                        UIControlHandler.Window?.Enable();
                        throw new Exception();
                    }
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    _editModePanel?.ResetOperation();
                    break;
                }
                catch (Exception)
                {
                    // ignored
                }
                finally
                {
                    _controller.SelectedDirectShape = null;

                    ActiveViewRefresher?.UpdateSelectionFilters();

                    GuideMarkerSet?.Refresh();
                }
            }
        }

        /// <summary>
        /// Lets the user remove user vertex points one after another; a picked shape that is not a
        /// user vertex ends the whole command through return, though finally still runs.
        /// </summary>
        public void RemoveVertexPoint()
        {
            for (var i = 0; i < MaxOperationAttempts; i++)
            {
                _editModePanel?.EnableRemoveVertexPointOperation();
                AlignmentData.EnvAlignment? envAlignment = null;
                Transaction transaction = null;

                try
                {
                    envAlignment = LatestEnvAlignment?.Clone();

                    UIDoc?.SetGraphicalView();

                    var vertexDs = Doc.GetElement(
                        UIDoc.Selection.PickObject(ObjectType.Element,
                            new SelectionFilters.VertexPointFilter(envAlignment),
                            Localizer.GetLocalizedText(ResourceStrings.Get(102795542)))) as DirectShape;
                    var outputVertexPoint = envAlignment.Structure.UserVertexPoints.FirstOrDefault(item =>
                        item.Element?.Id.Equals(vertexDs?.Id) == true);

                    // Base vertices pass the filter but are not in UserVertexPoints, so picking
                    // one ends here.
                    if (outputVertexPoint is null)
                        return;

                    transaction = new Transaction(Doc);

                    if (!Doc.IsModifiable)
                        transaction.Start(ResourceStrings.Get(102796020));

                    // The model change comes first, then the shape deletion and synchronisation,
                    // all committed before the state is recorded.
                    envAlignment?.Structure?.RemoveVertexPoint(outputVertexPoint);

                    var isValidObject = outputVertexPoint?.Element?.IsValidObject;
                    if (isValidObject == true)
                        Doc?.Delete(new List<ElementId> {outputVertexPoint.Element.Id});

                    SynchronizationModel(envAlignment);

                    if (transaction.HasStarted())
                        transaction.Commit();

                    AlignmentStatesManager.Add(Doc,
                        new AlignmentState(envAlignment, AlignmentGeometryOperations.RemoveVertexPoint));
                    LatestEnvAlignment = envAlignment;
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    _editModePanel?.ResetOperation();
                    break;
                }
                catch (Exception)
                {
                    // ignored
                }
                finally
                {
                    // A transaction still running at this point means a step failed after it
                    // started, so its changes are rolled back.
                    if (transaction?.GetStatus() == TransactionStatus.Started)
                        transaction.RollBack();

                    _controller.SelectedDirectShape = null;

                    _editModePanel?.ResetOperation();

                    GuideMarkerSet?.Refresh();
                }
            }
        }

        /// <summary>
        /// Selection filter callback: rejects points closer in plan than SamePositionTolerance to
        /// any control point or vertex point.
        /// </summary>
        private bool IsFreePosition(Reference reference, XYZ point)
        {
            return !LatestEnvAlignment.Structure.ControlPoints.Any(item =>
                       item.Position.Flat(0d).DistanceTo(point.Flat(0d)) < SamePositionTolerance) &&
                   !LatestEnvAlignment.Structure.GetAllVertexPoints().Any(item =>
                       item.Position.Flat(0d).DistanceTo(point.Flat(0d)) < SamePositionTolerance);
        }

        /// <summary>
        /// Each attempt builds the clone's control lines, shows them as a temporary shape with
        /// segments halftoned, lets the user pick a free point on a line and inserts a control
        /// point there; the temporary shape is deleted in finally after every attempt.
        /// </summary>
        public void AddControlPoint()
        {
            for (var i = 0; i < MaxOperationAttempts; i++)
            {
                _editModePanel?.EnableAddControlPointOperation();

                var envAlignmentDataCopy = LatestEnvAlignment?.Clone();

                // The clone is made and its control lines built outside the try block, so
                // exceptions from these steps are not caught by this loop.
                envAlignmentDataCopy?.Structure?.CreateControlLines();

                var lines = envAlignmentDataCopy?.Structure?.ControlLines?
                    .SelectMany(item => item.Lines3d).Where(item => item is not null).Cast<Curve>().ToList();

                var transaction = new Transaction(Doc);

                if (!Doc.IsModifiable)
                    transaction.Start(ResourceStrings.Get(102795949));

                var tempDirectShape = DirectShapeFactory.CreateShapeFromCurves(Doc, lines,
                    Localizer.GetLocalizedText(ResourceStrings.Get(102795909)), TemporaryShapeCategory);
                tempDirectShape?.SetPresentationType(true);

                var overrideGraphicSettings = new OverrideGraphicSettings();

                if (UIDoc?.ActiveGraphicalView?.IsValidObject == true)
                    overrideGraphicSettings =
                        UIDoc.ActiveGraphicalView.GetElementOverrides(tempDirectShape.Id);

                // Halftoning the segment shapes on opened views makes the temporary control lines
                // stand out.
                foreach (var item in SegmentShapes.Where(item => item.IsValidObject == true))
                {
                    if (UIDoc?.ActiveGraphicalView?.IsValidObject == true)
                        overrideGraphicSettings =
                            UIDoc.ActiveGraphicalView.GetElementOverrides(item.Id);

                    overrideGraphicSettings.SetHalftone(true);

                    UIDoc.SetOverrideGraphicsOnOpenedViews(item, overrideGraphicSettings, false);
                }

                if (transaction.HasStarted())
                    transaction.Commit();

                try
                {
                    UIDoc?.SetGraphicalView();

                    var reference = UIDoc.Selection.PickObject(ObjectType.PointOnElement,
                        new SelectionFilters.DirectShapeSelectionFilter(Doc, new List<DirectShape> {tempDirectShape},
                            IsFreePosition),
                        Localizer.GetLocalizedText(ResourceStrings.Get(102795920)));

                    // Rejects picks whose plan coordinates, rounded to three decimals, match an
                    // existing control point.
                    if (envAlignmentDataCopy.Structure.ControlPoints.Any(item =>
                            Math.Round(item.Position.X, 3).Equals(Math.Round(reference.GlobalPoint.X, 3)) &&
                            Math.Round(item.Position.Y, 3).Equals(Math.Round(reference.GlobalPoint.Y, 3))))
                    {
                        UIControlHandler.Window?.Disable();
                        TaskDialog.Show(Localizer.GetLocalizedText(ResourceStrings.Get(102794288)),
                            Localizer.GetLocalizedText(ResourceStrings.Get(102795849)));
                        UIControlHandler.Window?.Enable();
                        throw new Exception();
                    }

                    // The picked geometry is matched back to a control line by comparing lines; a
                    // pick on no known line is rejected.
                    var referenceLine =
                        Doc.GetElement(reference)
                            .GetGeometryObjectFromReference(reference) as Line;

                    var controlLine = envAlignmentDataCopy.Structure.ControlLines.FirstOrDefault(item =>
                        item.Lines3d.Any(line => line.IsEqualLines(referenceLine)));

                    if (controlLine is null)
                    {
                        UIControlHandler.Window?.Disable();
                        TaskDialog.Show(Localizer.GetLocalizedText(ResourceStrings.Get(102794288)),
                            Localizer.GetLocalizedText(ResourceStrings.Get(102795832)));
                        UIControlHandler.Window?.Enable();
                        throw new Exception();
                    }

                    var outputControlPoint = envAlignmentDataCopy.Structure.AddControlPoint(controlLine,
                        reference.GlobalPoint, out var nearestVertexPoints);

                    if (outputControlPoint is null)
                    {
                        _controller.SelectedDirectShape = null;
                        UIControlHandler.Window?.Disable();
                        TaskDialog.Show(Localizer.GetLocalizedText(ResourceStrings.Get(102794288)),
                            Localizer.GetLocalizedText(ResourceStrings.Get(102795832)));
                        UIControlHandler.Window?.Enable();

                        throw new Exception();
                    }

                    // The earlier transaction variable is reused for the shape-creation step.
                    transaction = new Transaction(Doc);

                    if (!Doc.IsModifiable)
                        transaction.Start(ResourceStrings.Get(102796256));

                    foreach (var vertexPoint in outputControlPoint.BaseVertexPoints)
                        _styler?.CreateBaseVertexPoint(vertexPoint);

                    // The new control point shape is drawn at the picked Z while the model
                    // position stays as AddControlPoint returned it.
                    var flatPosition = outputControlPoint.Position.Flat(reference.GlobalPoint.Z);

                    _styler?.CreateControlPoint(outputControlPoint, flatPosition, false);

                    // Shapes of the nearest base vertices are deleted because the control point's
                    // own base vertices were just given new shapes.
                    Doc.Delete(nearestVertexPoints.Where(item => item.IsBaseVertex).Select(item => item.ElementId)
                        .ToList());

                    if (transaction.HasStarted())
                        transaction.Commit();

                    // Update records the AddControlPoint state and makes the clone the latest
                    // alignment, so no separate state is added here.
                    Update(envAlignmentDataCopy, outputControlPoint.Position, outputControlPoint,
                        AlignmentGeometryOperations.AddControlPoint, false, false);

                    _controller.SelectedDirectShape = null;

                    GuideMarkerSet?.AddCollision(outputControlPoint.Guid, flatPosition);
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    _editModePanel?.ResetOperation();
                    break;
                }
                catch (Exception)
                {
                    // ignored
                }
                finally
                {
                    if (tempDirectShape?.IsValidObject == true)
                    {
                        transaction = new Transaction(Doc);

                        if (!Doc.IsModifiable)
                            transaction.Start(ResourceStrings.Get(102796205));

                        Doc
                            ?.Delete(new List<ElementId> {tempDirectShape
                                .Id});

                        if (transaction.HasStarted())
                            transaction.Commit();
                    }

                    _controller.SelectedDirectShape = null;

                    ActiveViewRefresher?.UpdateSelectionFilters();

                    GuideMarkerSet?.Refresh();
                }
            }
        }

        /// <summary>
        /// Lets the user remove control points one after another through the boundary filter; the
        /// model removal also reports removed vertex points and, possibly, another control point
        /// that is then refreshed.
        /// </summary>
        public void RemoveControlPoint()
        {
            for (var i = 0; i < MaxOperationAttempts; i++)
            {
                _editModePanel?.EnableRemoveControlPointOperation();
                AlignmentData.EnvAlignment? envAlignment = null;

                try
                {
                    envAlignment = LatestEnvAlignment?.Clone();

                    UIDoc?.SetGraphicalView();

                    var directShape = Doc.GetElement(
                        UIDoc.Selection.PickObject(ObjectType.Element,
                            new SelectionFilters.BoundaryControlPointFilter(envAlignment),
                            Localizer.GetLocalizedText(ResourceStrings.Get(102796165)))) as DirectShape;


                    var outputControlPoint =
                        envAlignment.Structure.ControlPoints.FirstOrDefault(item =>
                            item.Element?.Id.Equals(directShape?.Id) == true);

                    var removedVertexPoints =
                        envAlignment.Structure.RemoveControlPoint(outputControlPoint, out var outputControlPoint1);

                    var transaction = new Transaction(Doc);

                    if (!Doc.IsModifiable)
                        transaction.Start(ResourceStrings.Get(102796129));

                    // Collects the shapes of the control point, its base vertices and the removed
                    // vertices, skipping null elements, for a single delete call.
                    var elementsToRemoveElementIDsToRemove = new List<Element> {outputControlPoint.Element};

                    elementsToRemoveElementIDsToRemove.AddRange(outputControlPoint.BaseVertexPoints
                        .Select(item => item.Element));
                    elementsToRemoveElementIDsToRemove.AddRange(
                        removedVertexPoints.Select(item => item.Element));
                    elementsToRemoveElementIDsToRemove = elementsToRemoveElementIDsToRemove.Where(item => item is not null)
                        .ToList();

                    Doc?.Delete(elementsToRemoveElementIDsToRemove.Select(item => item.Id).ToList());

                    SynchronizationModel(envAlignment);

                    if (transaction.HasStarted())
                        transaction.Commit();

                    // The returned control point is moved to its current position with operation
                    // None, so its geometry is recomputed without an extra undo state; failures
                    // here are ignored.
                    if (outputControlPoint1 is not null)
                        try
                        {
                            Update(envAlignment, outputControlPoint1.Position, outputControlPoint1,
                                AlignmentGeometryOperations.None, false, false);
                        }
                        catch
                        {
                            // ignore
                        }

                    AlignmentStatesManager.Add(Doc,
                        new AlignmentState(envAlignment, AlignmentGeometryOperations.RemoveControlPoint));
                    LatestEnvAlignment = envAlignment;
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    _editModePanel?.ResetOperation();
                    break;
                }
                catch (Exception)
                {
                    // ignored
                }
                finally
                {
                    _controller.SelectedDirectShape = null;

                    ActiveViewRefresher?.UpdateSelectionFilters();

                    GuideMarkerSet?.Refresh();
                }
            }
        }

        /// <summary>
        /// Reverses the alignment on a clone, clears all segment shapes so SynchronizationModel
        /// rebuilds them to match the new segment order, then records a Flip state; the main window
        /// is disabled for the duration.
        /// </summary>
        public void Flip()
        {
            UIControlHandler.Window?.Disable();
            var alignmentData = LatestEnvAlignment?.Clone();

            alignmentData?.Flip();

            ClearSegmentsDirectShapes();
            SynchronizationModel(alignmentData);

            _controller.SelectedDirectShape = null;

            AlignmentStatesManager.Add(Doc, new AlignmentState(alignmentData, AlignmentGeometryOperations.Flip));
            LatestEnvAlignment = alignmentData;

            AlignmentFlags.UnhideElements(Doc, LatestEnvAlignment, false);

            ActiveViewRefresher?.UpdateSelectionFilters();

            GuideMarkerSet?.Refresh();

            UIControlHandler.Window?.Enable();
        }
    }
}
