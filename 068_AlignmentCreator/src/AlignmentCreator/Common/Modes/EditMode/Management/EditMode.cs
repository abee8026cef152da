/*
 * Runs an interactive editing session over one alignment in a Revit document. Start hides the
 * alignment's own element and builds temporary DirectShape markers for vertex points, control
 * points, segments and guide lines. It then blocks in MainLoop, where each pick either changes the
 * selection or begins a left-button drag that MouseMove, MoveSegment and Update apply to a clone
 * of the alignment. The clone then becomes Alignment, and a state is added to
 * AlignmentStatesManager once the drag has moved something. Menu operations such as adding or
 * removing points, interpolation and flipping follow the same clone, sync, record and replace
 * pattern. Everything Start changes sits in one transaction group that is rolled back at the end.
 */
using RevitWPFConnector.Common.UITools;
using PointCloudAnalyzer.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.States.AlignmentStates;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Common.Modes.Core;
using AlignmentCreator.Common.Modes.Core.Handles;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.DirectContext;
using AlignmentCreator.MVVM.Views.UserControls.Panels;
using AlignmentCreator.MVVM.Views.UserControls.Panels.EditMode.MultiSelection;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;
using AlignmentCreator.Geometry.GeometryCreation;
using AlignmentCreator.Others;
using AlignmentCreator.ViewsProcessing;
using WizardPickObjects.MultiPickObject;
using WizardPickObjects.MultiPickObject.Entities;

namespace AlignmentCreator.Common.Modes.EditMode.Management
{
    /// <summary>
    /// Edit-mode driver built on BaseEditMode for UIAlignmentModes.EditMode. Its fields hold the
    /// state shared by the selection loop, the drag code and the operations: the current selection,
    /// the segment shapes, the drag anchor and the pending Operation.
    /// </summary>
    public class EditMode : BaseEditMode
    {
        /// <summary>
        /// Category for every segment shape and for the temporary control-line shape, cast from a
        /// fixed built-in category integer and wrapped in an ElementId at each creation site.
        /// </summary>
        private const BuiltInCategory SegmentShapeCategory = (BuiltInCategory)(-2001012);

        /// <summary>
        /// Panels for a single selected element. Update writes elevation, radius and station values
        /// into them while an element is edited.
        /// </summary>
        public EditModePanel _editModePanel;
        public EditModeControlPointPanel _selectedControlPointPanel;
        public EditModeVertexPanel _selectedVertexPanel;
        public EditModeSegmentPanel _selectedSegmentPanel;

        /// <summary>
        /// Filter panel and panels used when several elements of one type are selected.
        /// </summary>
        public EditModeFilterPanel _editModeFilterPanel;
        public EditModeMultiControlPointPanel _editModeMultiControlPointPanel;
        public EditModeMultiVertexPanel _editModeMultiVertexPanel;
        public EditModeMultiSegmentPanel _editModeMultiSegmentPanel;

        /// <summary>
        /// Guide-line markers. They are passed by ref to _styler.UpdateGuideLines, which may
        /// replace them, hidden during a drag, and deleted by RemoveEditModeElements.
        /// </summary>
        internal DirectShape GuideLineFirstShape;
        internal DirectShape GuideLineSecondShape;

        /// <summary>
        /// The active filter is passed to the selector for every pick, disabled during a drag and
        /// reset after each operation and each view switch. The passive filter is built with all
        /// three flags false.
        /// </summary>
        private SelectionFilters.EditModeSegmentFilter _segmentFilter;
        private SelectionFilters.EditModeSegmentFilter _passiveSegmentFilter;

        /// <summary>
        /// Temporary-graphics overlay. It is cleared before each pick and after operations, and
        /// SynchronizationModel refreshes it for each highlighted control point.
        /// </summary>
        internal TemporaryGraphicsController OverlayController;
        /// <summary>
        /// DirectContext3D server registered in Start. During a drag it receives the clone's
        /// presentation curves and control-point guide curves, and it is emptied once the button is
        /// released.
        /// </summary>
        private DirectContextServer _graphicsClearer;

        /// <summary>
        /// Controller holding the selected instances (_controlPointInstance, _vertexPointInstance,
        /// _segmentInstance), the selected shape and the multi-selection lists that most branches
        /// below read and reset.
        /// </summary>
        public EditModeController _controller;
        public AlignmentElementsSelector _selector;
        public AlignmentStyler _styler;

        /// <summary>
        /// One shape per alignment segment, in segment order: after SynchronizationModel,
        /// SegmentShapes[i] belongs to Segments[i]. Shapes beyond the segment count stay in the
        /// list with empty geometry. Null entries are filtered out before the list is topped up.
        /// </summary>
        internal List<DirectShape> SegmentShapes = [];
        /// <summary>
        /// Point the drag axis or plane passes through. MainLoop sets it before each drag to the
        /// selected shape's center, or to the midpoint of a segment's two base vertex points.
        /// </summary>
        private XYZ _controlPointSelectionOffset = new();
        /// <summary>
        /// Offset from the projected pick point to the selected shape's center, measured at drag
        /// start and added to every later projected cursor so the element keeps its grip instead of
        /// jumping. Example: center z 10 and picked projection z 9.5 give +0.5, so a cursor later
        /// at z 11 targets z 11.5.
        /// </summary>
        private XYZ _controlPointStartDragMousePosition = new();

        /// <summary>
        /// Operation requested while picking. MainLoop resets it to None on every outer pass and
        /// dispatches it once the inner pick loop ends. None ends the session.
        /// </summary>
        public EditModeOperation Operation = EditModeOperation.None;
        /// <summary>
        /// Selection carried from pick to pick. UnionSelection merges it with each new pick when
        /// Ctrl is held.
        /// </summary>
        public List<IAlignmentElement> _currentSelectedElements = [];
        /// <summary>
        /// Extra shapes that RemoveEditModeElements deletes together with the standard markers
        /// before emptying this list.
        /// </summary>
        public List<DirectShape> ElementsForRemoving = [];

        public bool _updateFieldAndGeometry = false;

        /// <summary>
        /// Upper bound on pick attempts in each add or remove operation. A failed attempt swallows
        /// its exception and loops. Cancelling the pick returns at once.
        /// </summary>
        private int _operationRepeatCount = 20;
        /// <summary>
        /// Handle size shared through a static field. CalculateHandlesScale recomputes it from the
        /// active view's window rectangle and zoom corners; until then it holds the short-curve
        /// tolerance.
        /// </summary>
        public static double CurrentRadius = GeometrySettings.ShortCurveTolerance;

        /// <summary>
        /// Creates the filters, the overlay, the gizmo arrows, the vertex handles, every panel, the
        /// styler, the selector and finally the controller, each given this mode. Nothing is drawn
        /// until Start. ModeUiDocument is a new UIDocument over the same document.
        /// </summary>
        public EditMode(Document doc) : base(doc, UIAlignmentModes.EditMode)
        {
            // Active filter with all three flags true, and passive filter with all three false.
            // Both go to every GetSelectedElements call in MainLoop.
            _segmentFilter = new(this, true, true, true);
            _passiveSegmentFilter = new(this, false, false, false);
            Operation = EditModeOperation.None;

            ModeDocument = doc;
            ModeUiDocument = new UIDocument(doc);
            OverlayController = new TemporaryGraphicsController(doc, this) { IsEnabled = true };
            // Primes the zoom-corner registry for the open views. Start calls it again before
            // drawing.
            ViewInfoRegistry.SetupUIViewZoomCorners(ModeUiDocument, null);
            Arrows = new GizmoArrows(doc);
            Vertices = new VertexHandles(doc);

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
        /// Deletes every edit marker of the given alignment, or of Alignment when none is passed.
        /// Returns without deleting anything when there is no alignment or structure.
        /// </summary>
        public void RemoveEditModeElements(EnvAlignment envAlignment = null)
        {
            if (envAlignment == null)
            {
                envAlignment = Alignment;
            }

            if (envAlignment == null || envAlignment.Structure == null)
            {
                return;
            }

            // Collects vertex markers, control-point markers, both guide lines, all segment shapes
            // and the queued extras into one list for a single Delete call.
            List<DirectShape> elements = envAlignment.Structure.GetAllVertexPoints().Select(x => x.Element).ToList();
            elements.AddRange(envAlignment.Structure.ControlPoints.Select(x => x.Element));
            elements.Add(GuideLineFirstShape);
            elements.Add(GuideLineSecondShape);
            elements.AddRange(SegmentShapes);
            elements.AddRange(ElementsForRemoving);

            // Drops null entries and keeps one shape per ElementId. Duplicates do occur:
            // CreateVertexPoints gives the first and last base vertex points the same Element as
            // their inner neighbours. With base markers A, A, B, C, C the delete list is A, B, C.
            elements = elements.Where(x => x != null).GroupBy(x => x.Id).Select(x => x.First()).ToList();

            if (elements.Any())
            {
                // A transaction is started only when the document is not already modifiable. When
                // the caller has one open, the deletion joins it, and HasStarted then stays false
                // so this method does not commit. Later methods use the same pattern.
                Transaction tr = new(ModeDocument);

                if (!ModeDocument.IsModifiable)
                {
                    tr.Start(LanguageResource.TransactionName);
                }
                ModeDocument.Delete(elements.Select(x => x.Id).ToList());

                if (tr.HasStarted())
                {
                    tr.Commit();
                }
            }

            // The queue is emptied even when nothing was deleted.
            ElementsForRemoving = [];
        }

        /// <summary>
        /// Runs one whole session. It registers two DirectContext3D servers and shows the main
        /// panel, then takes the active state's alignment. Inside a transaction group it builds the
        /// markers and runs MainLoop. After MainLoop it rolls the whole group back, so every marker
        /// and hide made during the session is undone. The saved view is restored after the
        /// rollback.
        /// </summary>
        public override void Start()
        {
            DirectContextServer2 listener = new(ModeDocument, true);
            DirectContext3dRegistration.RegisterServer(listener);

            _graphicsClearer = new DirectContextServer(ModeDocument);
            DirectContext3dRegistration.RegisterServer(_graphicsClearer);

            ViewInfoRegistry.SetupUIViewZoomCorners(ModeUiDocument, null);

            SetUIPanel(_editModePanel);
            // Alignment must be non-null from here on: the steps inside the group read
            // Alignment.Structure without a null check.
            Alignment = AlignmentStatesManager.ActiveState?.EnvAlignment;

            // The group's failure handling is not forced modal. All transactions committed inside
            // it are discarded together by RollBack below.
            using (TransactionGroup transactionGroup = new(ModeDocument) { IsFailureHandlingForcedModal = false })
            {
                transactionGroup.Start(LanguageResource.TransactionName);

                Transaction tr = new(ModeDocument);

                if (!ModeDocument.IsModifiable)
                {
                    tr.Start(LanguageResource.TransactionName);
                }

                // The panel name is set first. Markers left from any earlier run are then removed
                // before new ones are created in the same transaction.
                UpdateAlignmentNameInPanel();
                RemoveEditModeElements();

                PreviewShapes.Update(ModeDocument, Alignment, true);

                RefreshView();
                // Guide-line pattern and handle scale are set before markers are created.
                UpdateGuideLineStyles();

                CreateVertexPoints();
                // CreateControlPoints opens no transaction of its own, so it relies on tr being
                // open here.
                CreateControlPoints();

                // Tops SegmentShapes up to one shape per segment. Example: 3 valid shapes and 5
                // segments create 2 more. A null result from CreateElement is still appended and
                // is filtered out the next time.
                SegmentShapes = SegmentShapes.Where(x => x != null).ToList();

                while (SegmentShapes.Count < Alignment.Structure.Segments.Count)
                {
                    DirectShape element = DirectShape.CreateElement(ModeDocument, new ElementId(SegmentShapeCategory));
                    if (element != null)
                    {
                        element.SetName(AlignmentSetup.StatusTextSecondary);
                    }
                    if (element != null)
                    {
                        element.SetPresentationType(true);
                    }
                    SegmentShapes.Add(element);
                }

                if (tr.HasStarted())
                {
                    tr.Commit();
                }

                // Called after tr is committed, so SynchronizationModel opens its own transaction.
                // It fills the segment shapes and guide lines from the alignment.
                SynchronizationModel(Alignment, true, false);
                // The view-activation handler is attached only while MainLoop runs and detached
                // right after it returns.
                ModeUiDocument.Application.ViewActivated += ApplicationActivatedEvent;

                MainLoop();

                ModeUiDocument.Application.ViewActivated -= ApplicationActivatedEvent;

                Stop();

                // The view is saved before the rollback and restored after it, so undoing the
                // session's changes does not move the user's view.
                ViewNavigator navigator = new();
                navigator.Save(ModeUiDocument);
                transactionGroup.RollBack();
                navigator.Restore();
            }

            // The graphics servers are unregistered only after the group is closed.
            DirectContext3dRegistration.UnregisterServer(listener);
            DirectContext3dRegistration.UnregisterServer(_graphicsClearer);
            ModeUiDocument?.RefreshActiveView();

            // While the UI is closing no follow-up request is raised.
            if (UIControlHandler.IsClosing)
            {
                return;
            }

            AlignmentSetup.SetExternalEventRequest(UIControlHandler.Instance.Raise());
        }

        /// <summary>
        /// Chooses the guide-line pattern from the trajectory length, then recomputes the handle
        /// scale from the active view.
        /// </summary>
        private void UpdateGuideLineStyles()
        {
            _styler.GuideLinesPatternElement = VisualStyleCreator.GetGuideLineStylesPattern(ModeDocument, Alignment.Structure.TrajectoryLength);
            CalculateHandlesScale(null);
        }

        /// <summary>
        /// Uses the given view when it is valid. Otherwise it looks for the open UI view showing
        /// the active graphical view. CurrentRadius is left unchanged when neither exists.
        /// </summary>
        public void CalculateHandlesScale(UIView uiView = null)
        {
            if (uiView?.IsValidObject != true)
            {
                if (ModeUiDocument?.ActiveGraphicalView?.IsValidObject != true)
                {
                    return;
                }

                uiView = ModeUiDocument.GetOpenUIViews().FirstOrDefault(IsActiveView);
            }

            if (uiView?.IsValidObject != true)
            {
                return;
            }

            CurrentRadius = ShapeCreator.CalculateRadius(uiView.GetWindowRectangle(), uiView.GetZoomCorners());
        }

        /// <summary>
        /// Shows the alignment's name, or the pending message when there is no instance or the
        /// instance's element is no longer a valid object.
        /// </summary>
        private void UpdateAlignmentNameInPanel()
        {
            object instance = Alignment?.Instance;
            _editModePanel.ViewModel.CurrentAlignmentName = (instance == null ? null : AlignmentFactory.Element(instance))?.IsValidObject != true
                ? AlignmentSetup.PendingMessage
                : (instance == null ? null : AlignmentFactory.Name(instance));
        }

        /// <summary>
        /// Hides the alignment's own element in the opened views so only the edit markers show.
        /// Without an instance, the list holds a single null and is passed on as it is.
        /// </summary>
        private void RefreshView()
        {
            Transaction tr = new(ModeDocument);
            if (!ModeDocument.IsModifiable)
            {
                tr.Start(LanguageResource.TransactionName);
            }

            UIDocument uiDoc = ModeUiDocument;

            if (uiDoc != null)
            {
                object instance = Alignment?.Instance;
                List<Element> elementsToHide = [instance == null ? null : AlignmentFactory.Element(instance)];
                uiDoc.HideElementsOnOpenedViews(elementsToHide);
            }

            if (tr.HasStarted())
            {
                tr.Commit();
            }
        }

        /// <summary>
        /// On each view switch, re-hides the alignment and updates the preview shapes with the
        /// false flag, because the newly active view has not had these applied. It also resets the
        /// segment filter. RefreshView finds the document already modifiable and joins this
        /// transaction.
        /// </summary>
        private void ApplicationActivatedEvent(object sender, ViewActivatedEventArgs eventArgs)
        {
            Transaction tr = new(ModeDocument);
            if (!ModeDocument.IsModifiable)
            {
                tr.Start(LanguageResource.TransactionName);
            }

            RefreshView();
            PreviewShapes.Update(ModeDocument, Alignment, false);

            _segmentFilter?.Reset();

            if (tr.HasStarted())
            {
                tr.Commit();
            }
        }

        /// <summary>
        /// Draws each control-point marker at its plan position raised to its elevation, then
        /// stores the position flattened to z 0. Example: position (5, 3, 7) and elevation 12 draw
        /// at (5, 3, 12) and keep (5, 3, 0). This opens no transaction, so the caller must have one
        /// open.
        /// </summary>
        public void CreateControlPoints()
        {
            foreach (ControlPoint controlPoint in Alignment.Structure.ControlPoints)
            {
                controlPoint.IsHighlighted = false;
                double elevation = controlPoint.GetElevation();
                XYZ point = controlPoint.Position.Flat(elevation);
                controlPoint.Position = point.Flat(0);
                _styler?.CreateControlPoint(controlPoint, point, true);
            }
        }

        /// <summary>
        /// Creates markers only for inner base vertex points, indices 1 to Count-2, then one for
        /// each user vertex point. With fewer than three base points no base marker is created.
        /// </summary>
        public void CreateVertexPoints()
        {
            Transaction tr = new(ModeDocument);

            if (!ModeDocument.IsModifiable)
            {
                tr.Start(LanguageResource.TransactionName);
            }

            int j = 1;
            while (j < Alignment.Structure.BaseVertexPoints.Count - 1)
            {
                _styler?.CreateBaseVertexPoint(Alignment.Structure.BaseVertexPoints[j]);

                // The first base point shares index 1's marker and the last shares index
                // Count-2's. Example: with 5 base points, index 0 reuses index 1's shape and index
                // 4 reuses index 3's, which is why RemoveEditModeElements removes duplicate ids.
                if (j.Equals(1))
                {
                    Alignment.Structure.BaseVertexPoints[j - 1].Element = Alignment.Structure.BaseVertexPoints[j].Element;
                }

                if (j.Equals(Alignment.Structure.BaseVertexPoints.Count - 2))
                {
                    Alignment.Structure.BaseVertexPoints[j + 1].Element = Alignment.Structure.BaseVertexPoints[j].Element;
                }

                j++;
            }
            foreach (VertexPoint vertexPoint in Alignment.Structure.UserVertexPoints)
            {
                _styler?.CreateUserVertexPoint(vertexPoint);
            }

            if (tr.HasStarted())
            {
                tr.Commit();
            }
        }

        /// <summary>
        /// With Ctrl held and Shift not held, the previous selection is appended to the new one, so
        /// a pick adds to it. Any other key state replaces it. Duplicates by Guid keep the first
        /// occurrence, so the new elements come first. In the Ctrl case the passed
        /// newSelectedElements list is modified.
        /// </summary>
        public List<IAlignmentElement> UnionSelection(List<IAlignmentElement> currentSelectedElements, List<IAlignmentElement> newSelectedElements, bool isCtrlPressed, bool isShiftPressed)
        {
            if (isCtrlPressed && !isShiftPressed)
            {
                newSelectedElements.AddRange(currentSelectedElements);
            }
            List<IAlignmentElement> selectedElements = newSelectedElements.GroupBy(x => x.GetGuid()).Select(x => x.First()).ToList();
            return selectedElements;
        }

        /// <summary>
        /// Outer loop: one pass per operation. Inner loop: one pass per pick until
        /// EscSentProgrammatically becomes true. A pass resolves the selection, may drag while the
        /// left button is held, and then syncs in tr2 and makes the clone current. When the inner
        /// loop ends, the handles are deleted and Operation is dispatched. None or an unknown value
        /// returns.
        /// </summary>
        public void MainLoop()
        {
            while (true)
            {
                if (UIControlHandler.IsClosing)
                {
                    break;
                }
                // Each outer pass starts with no pending operation and empty multi-selection
                // lists.
                Operation = EditModeOperation.None;

                if (_controller != null)
                {
                    _controller.ElementsAfterSelection = [];
                    _controller.MultiSelectedElements = [];
                }
                UIControlHandler.EscSentProgrammatically = false;

                while (!UIControlHandler.EscSentProgrammatically)
                {
                    // Cleared every pass so that only the empty-selection branch below can set it.
                    UIControlHandler.StayInCurrentMode = false;

                    Element selectedElement = null;
                    Element gizmoArrowOrHandle = null;
                    XYZ pickedPoint = null;
                    bool gizmoArrowAndVertexHandleIsNull = true;

                    try
                    {
                        // Blocks in the selector until the user picks. Besides the elements, it
                        // returns the picked point and leaves GizmoArrow or VertexHandle set when
                        // a handle was hit.
                        OverlayController?.ClearTemporaryGraphics();
                        List<IAlignmentElement> newSelectedElements = _selector?.GetSelectedElements(out pickedPoint, _segmentFilter, _passiveSegmentFilter);
                        _currentSelectedElements = UnionSelection(_currentSelectedElements, newSelectedElements, _selector.IsCtrlPressed, _selector.IsShiftPressed);

                        // True when no handle was picked. That case is handled as a plain
                        // selection; otherwise the handle branch keeps the existing selection.
                        gizmoArrowAndVertexHandleIsNull = _selector?.GizmoArrow?.IsValidObject != true && _selector?.VertexHandle?.IsValidObject != true;

                        if (gizmoArrowAndVertexHandleIsNull)
                        {
                            // Shows the raw pick first. SetNewSelection is applied again below,
                            // after the filter results may have replaced the list.
                            _styler?.SetNewSelection(_currentSelectedElements, Alignment);

                            // An empty pick while the filter panel holds results takes those
                            // results as the selection. They are consumed once and the filter mode
                            // is turned off.
                            if (!_currentSelectedElements.Any() && _controller.ElementsWherePassesFilter.Any())
                            {
                                _currentSelectedElements = _controller.ElementsWherePassesFilter;
                                _controller.ElementsWherePassesFilter = [];
                                UIControlHandler.ViewModel.IsFilterEditModeActive = false;
                            }

                            // For a multi-selection, the gizmo and the vertex handles are removed
                            // and the next pick begins; no drag follows.
                            if (_currentSelectedElements.IsMultiSelection(_controller))
                            {
                                Arrows?.Delete();
                                Vertices?.Delete();
                                continue;
                            }

                            _styler?.SetNewSelection(_currentSelectedElements, Alignment);

                            // A single element becomes the selected shape and clears the
                            // multi-selection lists.
                            if (_currentSelectedElements.Count.Equals(1))
                            {
                                _controller.MultiSelectedElements = [];
                                _controller.ElementsAfterSelection = [];
                                selectedElement = _currentSelectedElements.FirstOrDefault()?.GetElement();
                            }
                            else if (_currentSelectedElements.Count > 1)
                            {
                                // Several elements are kept as ElementsAfterSelection, which the
                                // interpolate operations read. A mix of types stops here with no
                                // gizmo target.
                                _controller.ElementsAfterSelection = _currentSelectedElements;

                                if (_currentSelectedElements.IsDifferentTypes())
                                {
                                    continue;
                                }

                                // One representative shape is chosen to carry the gizmo: the
                                // segment with the lowest Index, the vertex point with the highest
                                // Station, or the control point with the highest Index.
                                if (_currentSelectedElements.FirstOrDefault() is AlignmentSegment)
                                {
                                    selectedElement = _currentSelectedElements.Cast<AlignmentSegment>().OrderBy(static x => x.Index).FirstOrDefault().Element;
                                }
                                else if (_currentSelectedElements.All(x => x is VertexPoint))
                                {
                                    selectedElement = _currentSelectedElements.Cast<VertexPoint>().OrderBy(x => x.Station).LastOrDefault()?.Element;
                                }
                                else if (_currentSelectedElements.All(x => x is ControlPoint))
                                {
                                    selectedElement = _currentSelectedElements.Cast<ControlPoint>().OrderBy(static x => x.Index).LastOrDefault()?.Element;
                                }
                            }
                            else if (!_currentSelectedElements.Any())
                            {
                                selectedElement = null;
                            }

                            // An empty selection outside filter mode throws into the catch below.
                            // When an operation is pending, StayInCurrentMode is set to true
                            // first.
                            if (!_currentSelectedElements.Any())
                            {
                                if (UIControlHandler.ViewModel?.IsFilterEditModeActive != true)
                                {
                                    if (Operation != EditModeOperation.None)
                                    {
                                        UIControlHandler.StayInCurrentMode = true;
                                        throw new Exception();
                                    }

                                    throw new Exception();
                                }
                            }
                            else if (_currentSelectedElements.Count > 1 && !_currentSelectedElements.IsDifferentTypes())
                            {
                                // Only a same-type group of more than one becomes
                                // MultiSelectedElements, which MouseMove uses to move several
                                // elements together.
                                _controller.MultiSelectedElements = _currentSelectedElements;
                            }

                            // The cast requires the chosen element to be a DirectShape or null.
                            _controller.SelectedDirectShape = (DirectShape)selectedElement;
                        }
                        else
                        {
                            // A gizmo-arrow pick keeps the multi-selection as the current
                            // selection. It targets the controller's control-point marker when
                            // that is valid, and otherwise the shape of the selected segment.
                            if (_selector?.GizmoArrow?.IsValidObject == true)
                            {
                                _currentSelectedElements = _controller.MultiSelectedElements;
                                gizmoArrowOrHandle = _selector.GizmoArrow;

                                if (_controller._controlPointInstance?.Element?.IsValidObject == true)
                                {
                                    _controller.SelectedDirectShape = _controller._controlPointInstance?.Element;
                                }
                                else if (_controller._segmentInstance != null)
                                {
                                    _controller.SelectedDirectShape = GetSegmentDirectShape();
                                }
                            }
                            else if (_selector?.VertexHandle?.IsValidObject == true)
                            {
                                // A vertex-handle pick targets the controller's vertex-point
                                // marker when it is valid.
                                gizmoArrowOrHandle = _selector.VertexHandle;

                                if (_controller._vertexPointInstance?.Element?.IsValidObject == true)
                                {
                                    _controller.SelectedDirectShape = _controller._vertexPointInstance?.Element;
                                }
                            }
                        }
                    }
                    catch
                    {
                        // For an exception not caused by a programmatic Esc, the multi-selection
                        // lists are cleared. With no selected shape the pass restarts with a new
                        // pick; otherwise the selected shape is dropped and the pass continues
                        // below.
                        if (!UIControlHandler.EscSentProgrammatically)
                        {
                            _controller.ElementsAfterSelection = [];
                            _controller.MultiSelectedElements = [];

                            if (_controller.SelectedDirectShape == null)
                            {
                                UIControlHandler.StayInCurrentMode = false;

                                if (!UIControlHandler.StayInCurrentMode)
                                {
                                    continue;
                                }

                                return;
                            }

                            _controller.SelectedDirectShape = null;
                        }
                        else
                        {
                            _controller.SelectedDirectShape = null;
                        }
                    }

                    // Switching to the cross-sections mode ends the loop at once.
                    if (UIControlHandler.ActiveMode.Equals(UIAlignmentModes.CrossSectionsMode))
                    {
                        return;
                    }

                    // A plain pick goes on to the drag only when a control-point instance is set.
                    // Segments and vertex points move only through a handle.
                    if (gizmoArrowAndVertexHandleIsNull && _controller?._controlPointInstance == null)
                    {
                        continue;
                    }

                    // The window is disabled for the edit. beforeEditClone receives every change
                    // made during the drag and becomes Alignment at the end of the pass.
                    UIControlHandler.Window?.Disable();
                    EnvAlignment beforeEditClone = Alignment?.Clone();
                    _controlPointStartDragMousePosition = XYZ.Zero;

                    if (_controller?.SelectedDirectShape?.IsValidObject == true)
                    {
                        // For a segment, the anchor is the midpoint of its two base vertex points
                        // looked up in the clone. Example: (0, 0, 10) and (10, 0, 14) give (5, 0,
                        // 12). Other shapes, or a segment that does not resolve to two points, use
                        // the shape's center.
                        if (_selector.IsSegment(_controller.SelectedDirectShape))
                        {
                            List<VertexPoint> vertexPoints = _controller._segmentInstance.BaseGuids.Select(x => beforeEditClone.Structure.GetVertexPointByGuid(x)).ToList();

                            if (vertexPoints.Count.Equals(2))
                            {
                                _controlPointSelectionOffset = (vertexPoints.First().Position + vertexPoints.Last().Position) / 2;
                            }
                            else
                            {
                                _controlPointSelectionOffset = _controller?.SelectedDirectShape?.GetCenter();
                            }
                        }
                        else
                        {
                            _controlPointSelectionOffset = _controller?.SelectedDirectShape?.GetCenter();
                        }
                    }

                    if (gizmoArrowOrHandle?.IsValidObject == true)
                    {
                        // Measures the grip offset once, from the picked point projected onto the
                        // handle's axis through the anchor.
                        if (pickedPoint != null)
                        {
                            XYZ projectedPoint = GetProjectionOnAxis(pickedPoint, GetGizmoOffsetPlane(gizmoArrowOrHandle), _controlPointSelectionOffset);
                            _controlPointStartDragMousePosition = _controller.SelectedDirectShape?.GetCenter().Subtract(projectedPoint);
                        }
                    }

                    // Rebinds the selected instance to the clone's object with the same Guid, so
                    // drag edits change the clone and not the current Alignment.
                    if (_controller?._controlPointInstance != null)
                    {
                        _controller._controlPointInstance = beforeEditClone.Structure.ControlPoints.FirstOrDefault(IsSelectedControlPoint);
                    }
                    else if (_controller?._vertexPointInstance != null)
                    {
                        _controller._vertexPointInstance = beforeEditClone.Structure.GetAllVertexPoints().FirstOrDefault(IsSelectedVertexPoint);
                    }

                    // Without a valid active graphical view the session's loop ends.
                    if (ModeUiDocument?.ActiveGraphicalView?.IsValidObject != true)
                    {
                        return;
                    }

                    // The UIView of the active view is needed to turn screen cursor positions into
                    // model points.
                    UIView handlesGraphicalView = ModeUiDocument?.GetOpenUIViews().FirstOrDefault(IsActiveUIView);
                    if (handlesGraphicalView?.IsValidObject != true)
                    {
                        continue;
                    }

                    bool mouseMoveIsExecuted = false;
                    // The drag runs only when the last selection type equals PostAction's default
                    // value.
                    if (_selector.LastSelectionType.Equals(default(PostAction)))
                    {
                        _segmentFilter.IsEnabled = false;

                        // A plain pick waits 300 ms before the button state is read.
                        if (gizmoArrowAndVertexHandleIsNull)
                        {
                            System.Threading.Thread.Sleep(300);
                        }

                        // Before the drag, the graphics server receives the clone's presentation
                        // curves and the guide curves of its control points.
                        _graphicsClearer?.UpdateControlCurves();
                        List<Curve> presentationCurves = beforeEditClone?.Structure?.GetPresentationCurves() ?? [];
                        _graphicsClearer?.UpdatePresentationCurves(presentationCurves);
                        IEnumerable<Curve> curves = beforeEditClone?.Structure?.ControlPoints?.SelectMany(x => x.Guides) ?? [];
                        _graphicsClearer?.UpdateControlCurves(curves);
                        _graphicsClearer?.UpdatePresentationCurves();

                        // The guide-line shapes are hidden only if the button is still down, and
                        // they are unhidden after the drag.
                        List<Element> elementsToHide = [GuideLineFirstShape, GuideLineSecondShape];

                        if (WinAPIUtils.IsLeftMouseButtonPressed())
                        {
                            ModeUiDocument?.HideElementsOnOpenedViews(elementsToHide);
                        }

                        // Throttles redraws by TickCount: work runs only when 5 ms or more have
                        // passed, with 1 ms sleeps between checks. Example: last update at 1000
                        // skips at 1003 and runs at 1005.
                        int timeThreshold = 5;
                        int lastCheckTime = System.Environment.TickCount;

                        while (WinAPIUtils.IsLeftMouseButtonPressed())
                        {
                            int now = System.Environment.TickCount;
                            if (now - lastCheckTime >= timeThreshold)
                            {
                                lastCheckTime = now;

                                presentationCurves = beforeEditClone?.Structure?.GetPresentationCurves() ?? [];
                                _graphicsClearer?.UpdatePresentationCurves(presentationCurves);

                                curves = beforeEditClone?.Structure?.ControlPoints?.SelectMany(x => x.Guides) ?? [];
                                _graphicsClearer?.UpdateControlCurves(curves);

                                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.SizeAll;
                                // Each step redraws the curves from the clone, shows the move
                                // cursor and applies the cursor position through MouseMove.
                                // mouseMoveIsExecuted records that at least one step ran.
                                MouseMove(beforeEditClone, handlesGraphicalView, gizmoArrowOrHandle, System.Windows.Forms.Cursor.Position.ToPoint());
                                mouseMoveIsExecuted = true;
                            }
                            System.Threading.Thread.Sleep(1);
                        }

                        // After release, the server's curves are emptied and refreshed, the guide
                        // lines return, and the segment filter is re-enabled.
                        _graphicsClearer?.UpdatePresentationCurves(new List<Curve>());
                        _graphicsClearer?.UpdateControlCurves(new List<Curve>());
                        _graphicsClearer?.Refresh();
                        ModeUiDocument?.UnhideElementsOnOpenedViews(elementsToHide);
                        _segmentFilter.IsEnabled = true;
                    }

                    // tr2 is opened with non-modal failure handling. It wraps the final sync, the
                    // queued deletions and the state record.
                    Transaction tr2 = new(ModeDocument);
                    if (!ModeDocument.IsModifiable)
                    {
                        FailureHandlingOptions failOpt = tr2.GetFailureHandlingOptions();
                        failOpt.SetForcedModalHandling(false);
                        tr2.SetFailureHandlingOptions(failOpt);
                        tr2.Start(LanguageResource.TransactionName);
                    }

                    // Re-syncs the clone in full. Segment shapes and guide lines are rebuilt
                    // because isMouseMove is false. The clone's first control point is passed as
                    // the edited element at its current position. Operation None means no state is
                    // recorded here.
                    Update(beforeEditClone, beforeEditClone?.Structure?.ControlPoints?.FirstOrDefault()?.Position, beforeEditClone?.Structure?.ControlPoints?.FirstOrDefault(), AlignmentGeometryOperations.None, false, false, false, false);

                    // The elevation field is refreshed only for a control point selected alone.
                    if (_controller?._controlPointInstance != null && _currentSelectedElements.Count < 2)
                    {
                        _selectedControlPointPanel?.UpdateControlPointElevationField(_controller._controlPointInstance.GetElevation());
                    }

                    CalculateHandlesScale(handlesGraphicalView);

                    // After the sync, an invalid shape is dropped for point selections, and a
                    // segment's shape is looked up again by its Guids. Errors here are ignored.
                    try
                    {
                        if (_controller._controlPointInstance != null || _controller._vertexPointInstance != null)
                        {
                            if (_controller.SelectedDirectShape?.IsValidObject != true)
                            {
                                _controller.SelectedDirectShape = null;
                            }
                        }

                        else if (_controller._segmentInstance != null)
                        {
                            _controller.SelectedDirectShape = GetSegmentDirectShape();
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // Shapes the styler queued are deleted inside tr2. The queue is emptied only
                    // when the delete succeeds.
                    IEnumerable<DirectShape> directShapesForRemoving = _styler.ElementsForRemoving.Where(x => x != null);
                    if (directShapesForRemoving.Any())
                    {
                        try
                        {
                            ModeDocument?.Delete(directShapesForRemoving.Select(x => x.Id).ToList());
                            _styler.ElementsForRemoving = [];
                        }
                        catch
                        {
                        }
                    }

                    // A state is recorded only when the drag moved something. The key follows the
                    // first set instance, in the order control point, vertex point, segment.
                    if (mouseMoveIsExecuted && (_controller._controlPointInstance != null || _controller._vertexPointInstance != null || _controller._segmentInstance != null))
                    {
                        AlignmentGeometryOperations key = AlignmentGeometryOperations.None;

                        if (_controller._controlPointInstance != null)
                        {
                            key = AlignmentGeometryOperations.ControlPointMove;
                        }
                        else if (_controller._vertexPointInstance != null)
                        {
                            key = AlignmentGeometryOperations.SetVertexElevation;
                        }
                        else if (_controller._segmentInstance != null)
                        {
                            key = AlignmentGeometryOperations.MoveAlignmentSegment;
                        }

                        AlignmentStatesManager.Add(ModeDocument, new AlignmentState(beforeEditClone, key));
                    }

                    // The clone becomes Alignment even when nothing moved.
                    Alignment = beforeEditClone;

                    if (tr2.HasStarted())
                    {
                        tr2.Commit();
                    }

                    UIControlHandler.Window?.Enable();
                }

                // Leaving the pick loop clears the Esc flag and removes the gizmo and the vertex
                // handles before the operation runs.
                UIControlHandler.EscSentProgrammatically = false;
                Arrows?.Delete();
                Vertices?.Delete();

                if (UIControlHandler.IsClosing)
                {
                    break;
                }

                // Each listed operation runs and then the outer loop starts a new selection pass.
                // None or any other value ends the session.
                switch (Operation)
                {
                    case EditModeOperation.None:
                        return;
                    case EditModeOperation.AddNewVertexPoint:
                        AddNewVertexPoint();
                        break;
                    case EditModeOperation.RemoveVertexPoint:
                        RemoveVertexPoint();
                        break;
                    case EditModeOperation.AddNewControlPoint:
                        AddControlPoint();
                        break;
                    case EditModeOperation.RemoveControlPoint:
                        RemoveControlPoint();
                        break;
                    case EditModeOperation.Interpolate:
                        Interpolate();
                        break;
                    case EditModeOperation.InterpolateSegments:
                        InterpolateSegments();
                        break;
                    case EditModeOperation.InterpolateVertices:
                        InterpolateVertices();
                        break;
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Clears the Esc flag and refreshes the overlay. Start calls this after MainLoop and
        /// before the rollback.
        /// </summary>
        public override void Stop()
        {
            UIControlHandler.EscSentProgrammatically = false;
            OverlayController?.Refresh();
        }

        /// <summary>
        /// Each segment shape's instance-comments parameter holds "firstGuid;lastGuid", written by
        /// SynchronizationModel. Returns the first shape whose Guids are all among the selected
        /// segment's BaseGuids, or null when there is no selected segment or no match. Text that is
        /// not a Guid makes parsing throw; both MainLoop callers sit inside try blocks.
        /// </summary>
        public DirectShape GetSegmentDirectShape()
        {
            DirectShape result = null;
            if (_controller._segmentInstance != null)
            {
                foreach (DirectShape directShape in SegmentShapes.Where(static x => x != null))
                {
                    List<Guid> baseGuids = directShape?.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?.AsValueString().Split(';').Select(static x => new Guid(x)).ToList();
                    bool containsSelectedSegment = baseGuids.All(IsSelectedSegmentGuid);
                    if (containsSelectedSegment)
                    {
                        result = directShape;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Applies one cursor sample to envAlignment. The screen point is turned into a model point
        /// in the given view, then constrained by GetPointAlongAxisOrPlane. A constrained point or
        /// vertex point goes through Update; a segment moved by a handle goes to MoveSegment. Any
        /// other selected control points then follow by the same delta.
        /// </summary>
        public void MouseMove(EnvAlignment envAlignment, UIView uiView, Element gizmoArrowOrHandle, System.Windows.Point cursorPosition)
        {
            if (uiView?.IsValidObject != true)
            {
                return;
            }

            XYZ mouseRevitPoint = PointCloudAnalyzer.Model.CoordinationUtils.TransformToRevitPoint(ModeDocument, uiView, cursorPosition, null);
            if (mouseRevitPoint == null)
            {
                return;
            }

            XYZ snappedPoint = GetPointAlongAxisOrPlane(envAlignment, mouseRevitPoint, _controlPointSelectionOffset, out IAlignmentElement alignmentElement, out bool verticalMoveControlPoint, gizmoArrowOrHandle);

            if (snappedPoint == null)
            {
                return;
            }

            // Stays zero unless a single point is moved. Otherwise it is this step's delta.
            // Example: a point at (0, 0, 0) snapped to (2, 1, 0) gives (2, 1, 0), so another
            // selected point at (5, 5, 0) goes to (7, 6, 0).
            XYZ controlPointOffset = new XYZ();
            bool isIndependentElement = alignmentElement is ControlPoint or VertexPoint
                && alignmentElement?.GetElement()?.IsValidObject == true;

            if (isIndependentElement)
            {
                if (alignmentElement != null)
                {
                    controlPointOffset = snappedPoint.Subtract(alignmentElement.GetPosition());
                }
                // isMouseMove true makes SynchronizationModel skip the segment and guide-line
                // rebuild, so only the markers move while the graphics server draws the curves.
                Update(envAlignment, snappedPoint, alignmentElement, AlignmentGeometryOperations.None, verticalMoveControlPoint, true, true, true);
            }
            else
            {
                if (_selector.IsSegment(_controller.SelectedDirectShape) && gizmoArrowOrHandle?.IsValidObject == true)
                {
                    List<AlignmentSegment> selectedSegments = [_controller._segmentInstance];

                    // Several selected segments, outside filter mode, move together. Otherwise
                    // only the controller's segment moves.
                    bool isGizmoMove = _controller.MultiSelectedElements.Count > 1
                        && !UIControlHandler.ViewModel.IsFilterEditModeActive
                        && _controller.MultiSelectedElements.All(static x => x is AlignmentSegment)
                        && _controller._segmentInstance != null;

                    if (isGizmoMove)
                    {
                        selectedSegments = _controller.MultiSelectedElements.Cast<AlignmentSegment>().ToList();
                    }

                    MoveSegment(envAlignment, selectedSegments, snappedPoint, gizmoArrowOrHandle);
                }
            }

            // Outside filter mode, a selection of more than one is moved as a group.
            bool isMultiSelectionEditMode = _controller.MultiSelectedElements.Count > 1 && !UIControlHandler.ViewModel.IsFilterEditModeActive;

            if (isMultiSelectionEditMode)
            {
                bool allMoveControlPoints = _controller.MultiSelectedElements.All(static x => x is ControlPoint)
                    && _controller._controlPointInstance != null;

                if (allMoveControlPoints)
                {
                    // The other multi-selected control points are shifted by controlPointOffset.
                    // Each one gets a full sync because isMouseMove is false.
                    List<ControlPoint> shallowSelectedControlPoints = envAlignment.Structure.ControlPoints
                        .Where(IsMultiSelectedControlPoint)
                        .Where(IsNotSelectedControlPoint)
                        .ToList();

                    foreach (ControlPoint shallowSelectedControlPoint in shallowSelectedControlPoints)
                    {
                        Update(envAlignment, shallowSelectedControlPoint.Position + controlPointOffset, shallowSelectedControlPoint, AlignmentGeometryOperations.None, verticalMoveControlPoint, isMouseMove: false, true, true);
                    }
                }
            }
        }

        /// <summary>
        /// Moves segments along the picked gizmo axis. Each selected segment is resolved to the
        /// envAlignment object with the same Guid; segments without an element are dropped. Returns
        /// without change when Arrows is null or nothing resolves. Any exception is swallowed, so a
        /// failed step leaves whatever was already applied.
        /// </summary>
        private void MoveSegment(EnvAlignment envAlignment, IEnumerable<AlignmentSegment> selectedSegments, XYZ mouseRevitPoint, Element gizmoArrowOrHandle)
        {
            if (Arrows == null)
            {
                return;
            }
            try
            {
                selectedSegments = selectedSegments
                    .Select(x => envAlignment.Structure.Segments.FirstOrDefault(s => s.Guid.Equals(x.Guid)))
                    .Where(static x => x?.Element != null)
                    .ToList();

                if (!selectedSegments.Any())
                {
                    return;
                }

                if (selectedSegments.Count() > 1)
                {
                    // For several segments, the affected points are gathered as follows. Each
                    // segment's two base vertex points are read from its shape's comment Guids.
                    // All vertex points at the same stations are added, along with every control
                    // point that owns one of those base points. A segment without exactly two
                    // resolved points is skipped.
                    List<VertexPoint> affectedBaseVertexPoints = [];

                    List<ControlPoint> affectedControlPoints = [];

                    foreach (AlignmentSegment segment in selectedSegments)
                    {
                        DirectShape elem = segment.Element;
                        List<Guid> baseGuids = elem?.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?.AsValueString().Split(';').Select(x => new Guid(x)).ToList();
                        List<VertexPoint> baseVertexPoints = baseGuids.Select(x => envAlignment.Structure.GetVertexPointByGuid(x)).Where(static x => x != null).ToList();

                        if (!baseVertexPoints.Count.Equals(2))
                        {
                            continue;
                        }

                        foreach (ControlPoint controlPoint in envAlignment.Structure.ControlPoints)
                        {
                            foreach (VertexPoint baseVertexPoint in controlPoint.BaseVertexPoints)
                            {
                                bool controlPointContainsSegmentVertexPoint = baseVertexPoints.Any(x => x.Guid.Equals(baseVertexPoint.Guid));
                                if (controlPointContainsSegmentVertexPoint)
                                {
                                    affectedControlPoints.Add(controlPoint);
                                }
                            }
                        }

                        foreach (VertexPoint vertexPoint in baseVertexPoints)
                        {
                            List<VertexPoint> affectedVertexPoints = envAlignment.Structure.GetAllVertexPoints()
                                .Where(x => x.Station.Equals(vertexPoint.Station))
                                .ToList();

                            affectedVertexPoints.Add(vertexPoint);
                            affectedBaseVertexPoints.AddRange(affectedVertexPoints);
                        }
                    }

                    // Duplicates are removed by Guid. Vertex points are ordered by station, so
                    // First and Last are the extreme stations used for the midpoint.
                    affectedBaseVertexPoints = affectedBaseVertexPoints
                        .GroupBy(x => x.Guid)
                        .Select(x => x.First())
                        .OrderBy(x => x.Station)
                        .ToList();

                    affectedControlPoints = affectedControlPoints
                        .GroupBy(x => x.Guid)
                        .Select(static x => x.First())
                        .ToList();

                    bool affectedElementssAreEmpty = !affectedBaseVertexPoints.Any() && !affectedControlPoints.Any();

                    if (affectedElementssAreEmpty)
                    {
                        return;
                    }

                    // Top arrow: every affected vertex elevation shifts so that the midpoint of
                    // the first and last reaches the cursor Z, then the structure is rebuilt.
                    // Example: z 10 and 14 give 12, so a cursor at z 13 adds 1 to each.
                    bool arrowMoveIsVertical = gizmoArrowOrHandle.Name.Equals(Arrows.GizmoTopArrowName);

                    if (arrowMoveIsVertical)
                    {
                        double sumZ = (affectedBaseVertexPoints.First().Position.Z + affectedBaseVertexPoints.Last().Position.Z) / 2;
                        double deltaZ = mouseRevitPoint.Z - sumZ;

                        foreach (VertexPoint vertexPoint in affectedBaseVertexPoints)
                        {
                            vertexPoint.SetElevation(vertexPoint.Position.Z + deltaZ);
                        }

                        envAlignment.Structure.RebuildAlignment();
                    }
                    else
                    {
                        // Front arrow moves the affected control points along Y and right arrow
                        // along X. The shift is the cursor coordinate minus the midpoint of the
                        // first and last control point. Example: Y 2 and 6 with the cursor at 5
                        // add 1.
                        bool moveIsHorizontal = gizmoArrowOrHandle.Name.Equals(Arrows.GizmoFrontArrowName);

                        if (moveIsHorizontal)
                        {
                            double sumY = ((affectedControlPoints.First().Position + affectedControlPoints.Last().Position) / 2).Y;
                            double deltaY = mouseRevitPoint.Y - sumY;

                            foreach (ControlPoint controlPoint in affectedControlPoints)
                            {
                                envAlignment.Structure?.ChangeControlPointPosition(controlPoint, controlPoint.Position + XYZ.BasisY * deltaY);
                            }
                        }
                        else
                        {
                            bool moveIsLateral = gizmoArrowOrHandle.Name.Equals(Arrows.GizmoRightArrowName);

                            if (moveIsLateral)
                            {
                                double sumX = ((affectedControlPoints.First().Position + affectedControlPoints.Last().Position) / 2).X;
                                double deltaX = mouseRevitPoint.X - sumX;

                                foreach (ControlPoint controlPoint in affectedControlPoints)
                                {
                                    envAlignment.Structure?.ChangeControlPointPosition(controlPoint, controlPoint.Position + XYZ.BasisX * deltaX);
                                }
                            }
                        }
                    }
                    // A null element makes Update place the arrows on the segment's center.
                    // isMouseMove true keeps the segment shapes for the end of the drag.
                    Update(envAlignment, null, null, AlignmentGeometryOperations.None, false, isMouseMove: true, true, true);
                }
                else
                {
                    // For one segment, its two base vertex points come from the shape's comment
                    // Guids. Anything other than two ends the step without change.
                    AlignmentSegment segment = selectedSegments.FirstOrDefault();

                    DirectShape elem = segment.Element;
                    List<Guid> baseGuids = elem?.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?.AsValueString().Split(';').Select(x => new Guid(x)).ToList();
                    List<VertexPoint> baseVertexPoints = baseGuids.Select(x => envAlignment.Structure.GetVertexPointByGuid(x)).Where(static x => x != null).ToList();

                    if (!baseVertexPoints.Count.Equals(2))
                    {
                        return;
                    }

                    if (Arrows != null)
                    {
                        bool arrowMoveIsVertical = gizmoArrowOrHandle.Name.Equals(Arrows.GizmoTopArrowName);
                        if (arrowMoveIsVertical)
                        {
                            // Vertical move: both points shift by the cursor Z minus their mid
                            // elevation. When a base point's control point keeps its base points
                            // in the same place, the neighbouring segment's base point shifts too.
                            // A base point without an owning control point ends the step before
                            // Update.
                            double sumZ = (baseVertexPoints.First().Position.Z + baseVertexPoints.Last().Position.Z) / 2;
                            double deltaZ = mouseRevitPoint.Z - sumZ;

                            foreach (VertexPoint vertexPoint in baseVertexPoints)
                            {
                                if (vertexPoint.IsBaseVertex)
                                {
                                    ControlPoint controlPoint = envAlignment.Structure.ControlPoints.FirstOrDefault(x => x.BaseVertexPoints.Contains(vertexPoint));
                                    if (controlPoint == null)
                                    {
                                        return;
                                    }

                                    if (controlPoint.BaseVertexPointsInSamePlace)
                                    {
                                        VertexPoint neighbourSegmentVertexPoint = controlPoint.BaseVertexPoints.FirstOrDefault(x => !x.Guid.Equals(vertexPoint.Guid));
                                        neighbourSegmentVertexPoint.SetElevation(neighbourSegmentVertexPoint.Position.Z + deltaZ);
                                    }
                                }

                                vertexPoint.SetElevation(vertexPoint.Position.Z + deltaZ);
                            }
                            envAlignment.Structure?.RebuildAlignment();
                        }
                        else
                        {
                            bool moveIsHorizontal = gizmoArrowOrHandle.Name.Equals(Arrows.GizmoFrontArrowName);

                            if (moveIsHorizontal)
                            {
                                // Horizontal moves use the control points
                                // GetDependencyControlPoints returns for the two vertex points.
                                // With none, the step ends. Otherwise all of them shift along Y
                                // (front) or X (right) by the cursor minus their midpoint.
                                var dependencyControlPoints = envAlignment.Structure?.GetDependencyControlPoints(baseVertexPoints);

                                if (!dependencyControlPoints.Any())
                                {
                                    return;
                                }

                                double sumY = (dependencyControlPoints.First().Position.Y + dependencyControlPoints.Last().Position.Y) / 2;
                                double deltaY = mouseRevitPoint.Y - sumY;

                                foreach (ControlPoint controlPoint in dependencyControlPoints)
                                {
                                    envAlignment.Structure?.ChangeControlPointPosition(controlPoint, controlPoint.Position + XYZ.BasisY * deltaY);
                                }
                            }
                            else
                            {
                                bool moveIsLateral = gizmoArrowOrHandle.Name.Equals(Arrows.GizmoRightArrowName);

                                if (moveIsLateral)
                                {
                                    var dependencyControlPoints = envAlignment.Structure?.GetDependencyControlPoints(baseVertexPoints);

                                    if (!dependencyControlPoints.Any())
                                    {
                                        return;
                                    }

                                    double sumX = (dependencyControlPoints.First().Position.X + dependencyControlPoints.Last().Position.X) / 2;
                                    double deltaX = mouseRevitPoint.X - sumX;

                                    foreach (ControlPoint controlPoint in dependencyControlPoints)
                                    {
                                        envAlignment.Structure?.ChangeControlPointPosition(controlPoint, controlPoint.Position + XYZ.BasisX * deltaX);
                                    }
                                }
                            }
                        }
                    }
                    // The first base vertex point goes to Update as the edited element. Every
                    // vertex point at its station is therefore set to mouseRevitPoint's Z and the
                    // structure rebuilt, with a full sync.
                    Update(envAlignment, mouseRevitPoint, baseVertexPoints.FirstOrDefault(), AlignmentGeometryOperations.None, false, isMouseMove: false, true, true);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the direction vector for the picked handle, not a plane: Z for the top arrow, X
        /// for right, Y for front, and Z for a vertex handle or anything else.
        /// </summary>
        private XYZ GetGizmoOffsetPlane(Element gizmoArrowOrHandle)
        {
            XYZ axis = XYZ.BasisZ;

            if (Arrows != null && _selector.IsGizmoArrow(gizmoArrowOrHandle))
            {
                if (gizmoArrowOrHandle.Name.Equals(Arrows.GizmoTopArrowName))
                {
                    axis = XYZ.BasisZ;
                }
                else if (gizmoArrowOrHandle.Name.Equals(Arrows.GizmoRightArrowName))
                {
                    axis = XYZ.BasisX;
                }
                else if (gizmoArrowOrHandle.Name.Equals(Arrows.GizmoFrontArrowName))
                {
                    axis = XYZ.BasisY;
                }
            }
            else if (Vertices != null && _selector.IsVertexHandle(gizmoArrowOrHandle))
            {
                axis = XYZ.BasisZ;
            }

            return axis;
        }

        /// <summary>
        /// Constrains the cursor point and reports which element it moves. A handle projects the
        /// cursor onto its axis through axisPlanePoint and adds the grip offset; the top arrow also
        /// sets verticalMoveControlPoint. The element reported is the controller's control point
        /// for arrows and its vertex point for the vertex handle.
        /// </summary>
        public XYZ GetPointAlongAxisOrPlane(EnvAlignment envAlignment, XYZ cursorRevitPoint, XYZ axisPlanePoint, out IAlignmentElement alignmentElement, out bool verticalMoveControlPoint, Element gizmoArrowOrHandle = null)
        {
            alignmentElement = null;
            verticalMoveControlPoint = false;

            if (gizmoArrowOrHandle?.IsValidObject == true)
            {
                if (Arrows != null && _selector.IsGizmoArrow(gizmoArrowOrHandle))
                {
                    if (_selector.IsTopGizmoArrow(gizmoArrowOrHandle))
                    {
                        cursorRevitPoint = GetProjectionOnAxis(cursorRevitPoint, XYZ.BasisZ, axisPlanePoint);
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
                    // This is null when the arrows belong to a segment. MouseMove then takes its
                    // segment branch.
                    alignmentElement = _controller._controlPointInstance;
                }
                else if (Vertices != null && _selector.IsVertexHandle(gizmoArrowOrHandle))
                {
                    cursorRevitPoint = GetProjectionOnAxis(cursorRevitPoint, XYZ.BasisZ, axisPlanePoint);
                    alignmentElement = _controller._vertexPointInstance;
                }

                // A null projection passes through as null, and MouseMove then ignores the sample.
                cursorRevitPoint = cursorRevitPoint?.Add(_controlPointStartDragMousePosition);
            }
            else
            {
                // Without a handle, the element comes from the selected shape. A control point
                // moves freely in the horizontal plane through the anchor: the view ray is
                // intersected with a plane of normal Z. A vertex point moves only vertically.
                // Other elements keep the raw point.
                alignmentElement = envAlignment.Structure?.GetElement(_controller.SelectedDirectShape);

                if (alignmentElement is ControlPoint)
                {
                    cursorRevitPoint = PointCloudAnalyzer.Model.CoordinationUtils.IntersectRayWithPlane(cursorRevitPoint, ModeUiDocument.ActiveGraphicalView.ViewDirection, XYZ.BasisZ, _controlPointSelectionOffset);
                }
                else if (alignmentElement is VertexPoint)
                {
                    cursorRevitPoint = GetProjectionOnAxis(cursorRevitPoint, XYZ.BasisZ, _controlPointSelectionOffset);
                }
            }

            return cursorRevitPoint;
        }

        /// <summary>
        /// Intersects the view ray through the cursor with a plane that contains the axis through
        /// axisPoint. The plane's normal is the view direction with the axis component removed, so
        /// it faces the view as far as it can. Only the axis coordinate of the hit is kept. Returns
        /// null when there is no intersection, and returns the point unchanged for any other axis.
        /// Requires an active graphical view.
        /// </summary>
        public XYZ GetProjectionOnAxis(XYZ cursorRevitPoint, XYZ axis, XYZ axisPoint)
        {
            XYZ result;

            if (axis.IsAlmostEqualTo(XYZ.BasisZ))
            {
                XYZ intersection = PointCloudAnalyzer.Model.CoordinationUtils.IntersectRayWithPlane(cursorRevitPoint, ModeUiDocument.ActiveGraphicalView.ViewDirection, ModeUiDocument.ActiveGraphicalView.ViewDirection.Flat(0), axisPoint);
                if (intersection == null)
                {
                    return null;
                }

                // Z axis, example: axisPoint (5, 3, 10) and a hit at (6, 2, 13) give (5, 3, 13).
                cursorRevitPoint = new XYZ(axisPoint.X, axisPoint.Y, intersection.Z);
            }
            else if (axis.IsAlmostEqualTo(XYZ.BasisX))
            {
                XYZ nrm = new(0, ModeUiDocument.ActiveGraphicalView.ViewDirection.Y, ModeUiDocument.ActiveGraphicalView.ViewDirection.Z);
                XYZ intersection = PointCloudAnalyzer.Model.CoordinationUtils.IntersectRayWithPlane(cursorRevitPoint, ModeUiDocument.ActiveGraphicalView.ViewDirection, nrm, axisPoint);
                if (intersection == null)
                {
                    return null;
                }

                // X axis keeps the hit's X and the anchor's Y and Z.
                cursorRevitPoint = new XYZ(intersection.X, axisPoint.Y, axisPoint.Z);
            }
            else if (axis.IsAlmostEqualTo(XYZ.BasisY))
            {
                XYZ nrm = new(ModeUiDocument.ActiveGraphicalView.ViewDirection.X, 0, ModeUiDocument.ActiveGraphicalView.ViewDirection.Z);
                XYZ intersection = PointCloudAnalyzer.Model.CoordinationUtils.IntersectRayWithPlane(cursorRevitPoint, ModeUiDocument.ActiveGraphicalView.ViewDirection, nrm, axisPoint);
                if (intersection == null)
                {
                    return null;
                }

                // Y axis keeps the hit's Y and the anchor's X and Z.
                cursorRevitPoint = new XYZ(axisPoint.X, intersection.Y, axisPoint.Z);
            }

            return result = cursorRevitPoint;
        }

        /// <summary>
        /// Brings the document's shapes in line with the alignment model. It rebuilds point markers
        /// that moved and prunes user vertex points under control points without a curve. Unless
        /// isMouseMove is set, it also rebuilds the segment shapes and optionally the guide lines.
        /// Exceptions inside the body are swallowed and the transaction is still committed.
        /// </summary>
        public void SynchronizationModel(EnvAlignment envAlignment, bool updateGuideLines = true, bool isMouseMove = false)
        {
            if (envAlignment == null)
            {
                return;
            }

            Transaction tr2 = new(ModeDocument);
            if (!ModeDocument.IsModifiable)
            {
                tr2.Start(LanguageResource.TransactionName);
            }

            try
            {
                List<VertexPoint> vertexPoints = envAlignment.Structure.GetAllVertexPoints();

                foreach (VertexPoint vertexPoint in vertexPoints)
                {
                    if (vertexPoint?.Element?.IsValidObject != true)
                    {
                        continue;
                    }

                    XYZ center = vertexPoint.Element?.GetCenter();

                    if (center == null)
                    {
                        continue;
                    }

                    // Only markers whose center differs from the model position are rebuilt. Base
                    // vertices use the lime style and user vertices the dark-red one, when those
                    // styles are valid.
                    if (!center.IsAlmostEqualTo(vertexPoint.Position))
                    {
                        ElementId materialId = ElementId.InvalidElementId;

                        GraphicsStyle style = vertexPoint.IsBaseVertex ? AlignmentSetup.LimeLineStyle.Item2 : AlignmentSetup.DarkRedLineStyle.Item2;

                        if (style?.IsValidObject == true)
                        {
                            materialId = style.Id;
                        }

                        Autodesk.Revit.DB.Point doubleSidedPoint = vertexPoint.Position.CreatePoint(materialId, AlignmentStyler.BaseVertexSize);
                        if (vertexPoint.Element != null)
                        {
                            TriangleMeshCache.SetShape(vertexPoint.Element, [doubleSidedPoint]);
                        }
                    }
                }

                List<VertexPoint> vertexPointsForRemove = [];

                foreach (ControlPoint controlPoint in envAlignment.Structure.ControlPoints)
                {
                    if (controlPoint?.Element?.IsValidObject != true)
                    {
                        continue;
                    }

                    XYZ center = controlPoint.Element?.GetCenter();
                    if (center == null)
                    {
                        continue;
                    }

                    // Control-point markers sit at the plan position raised to the elevation, as
                    // in CreateControlPoints.
                    double controlPointElevation = controlPoint.GetElevation();
                    XYZ flatPosition = controlPoint.Position.Flat(controlPointElevation);
                    if (!center.IsAlmostEqualTo(flatPosition))
                    {
                        Autodesk.Revit.DB.Point doubleSidedPoint = flatPosition.CreatePoint(ElementId.InvalidElementId, AlignmentStyler.ControlPointSize);
                        if (controlPoint.Element != null)
                        {
                            TriangleMeshCache.SetShape(controlPoint.Element, [doubleSidedPoint]);
                        }
                    }

                    List<VertexPoint> vertexPointsBetween = envAlignment.Structure.GetUserVertexPointsBetweenBase(controlPoint.BaseVertexPoints).ToList();

                    // User vertex points between the base points of a control point with no
                    // associated curve are collected for removal.
                    if (vertexPointsBetween.Any() && (object)controlPoint.AssociatedCurve == null)
                    {
                        vertexPointsForRemove.AddRange(vertexPointsBetween);
                    }
                }

                // They are removed from the structure first, then their markers are deleted in one
                // call.
                foreach (VertexPoint vertexPoint in vertexPointsForRemove)
                {
                    envAlignment.Structure?.UserVertexPoints?.Remove(vertexPoint);
                }

                vertexPointsForRemove = vertexPointsForRemove
                        .Where(static x => x != null)
                        .ToList();

                if (vertexPointsForRemove.Any())
                {
                    ModeDocument?.Delete(vertexPointsForRemove.Select(x => x.Element.Id).ToList());
                }

                // During a drag this block is skipped. The segment shapes and guide lines are
                // rebuilt by the final Update in MainLoop.
                if (!isMouseMove)
                {
                    SegmentShapes = SegmentShapes.Where(static x => x != null).ToList();

                    // Tops up SegmentShapes in the same way Start does, so the index loop below
                    // has a shape for each segment.
                    while (SegmentShapes.Count < envAlignment.Structure.Segments.Count)
                    {
                        DirectShape element = DirectShape.CreateElement(ModeDocument, new ElementId(SegmentShapeCategory));

                        if (element != null)
                        {
                            element.SetName(AlignmentSetup.StatusTextSecondary);
                        }
                        if (element != null)
                        {
                            element.SetPresentationType(true);
                        }

                        SegmentShapes.Add(element);
                    }

                    int i = 0;
                    while (i < envAlignment.Structure.Segments.Count)
                    {
                        // A segment whose trajectory curve is not found is skipped. The shape at
                        // that index keeps its earlier geometry and link.
                        TrajectoryCurve trajectoryCurve = envAlignment.Structure?.TrajectoryCurves?.FirstOrDefault(x => x.Guid.Equals(envAlignment.Structure.Segments[i].TrajectoryCurveGuid));
                        if (trajectoryCurve is null)
                        {
                            i++;
                            continue;
                        }

                        (Color Color, GraphicsStyle Style) colorAndStyle = AlignmentSetup.GreenLineStyle;

                        if (trajectoryCurve.Curve is Arc && AlignmentSetup.RedLineStyle.Item2?.IsValidObject == true)
                        {
                            colorAndStyle = AlignmentSetup.RedLineStyle;
                        }
                        else if (trajectoryCurve.Curve is HermiteSpline && AlignmentSetup.OrangeLineStyle.Item2?.IsValidObject == true)
                        {
                            colorAndStyle = AlignmentSetup.OrangeLineStyle;
                        }

                        OverrideGraphicSettings overrideGraphicSettings = new();
                        overrideGraphicSettings.SetProjectionLineColor(envAlignment.Structure.Segments[i].IsHighlighted ? AlignmentSetup.BlueColor : colorAndStyle.Color);

                        UIDocument uidoc = ModeUiDocument;
                        uidoc?.SetOverrideGraphicsOnOpenedViews(SegmentShapes[i], overrideGraphicSettings, false);

                        envAlignment.Structure.Segments[i].DefaultColor = colorAndStyle.Color;
                        List<GeometryObject> geometriesForChange = _styler?.RebuildingCurves(envAlignment.Structure.Segments[i].Curves, _styler._segmentOffsetFactor);

                        Parameter parameter = SegmentShapes[i].get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                        // Writes "firstGuid;lastGuid", which GetSegmentDirectShape and MoveSegment
                        // parse to map a shape back to its segment.
                        parameter?.Set(string.Join(";", envAlignment.Structure.Segments[i].BaseGuids.First().ToString(), envAlignment.Structure.Segments[i].BaseGuids.Last().ToString()));
                        if (SegmentShapes[i] != null)
                        {
                            TriangleMeshCache.SetShape(SegmentShapes[i], geometriesForChange);
                        }

                        // Links the segment to its shape, so the shape at index i always pairs
                        // with segment i.
                        envAlignment.Structure.Segments[i].Element = SegmentShapes[i];
                        i++;
                    }

                    // Shapes beyond the segment count get empty geometry but stay in the document
                    // and in the list.
                    if (SegmentShapes.Count > envAlignment.Structure.Segments.Count)
                    {
                        try
                        {
                            IEnumerable<DirectShape> excessElements = SegmentShapes
                                    .Skip(envAlignment.Structure.Segments.Count)
                                    .Where(x => x != null);

                            foreach (DirectShape element in excessElements)
                            {
                                TriangleMeshCache.SetShape(element, new List<GeometryObject>());
                            }
                        }
                        catch
                        { }
                    }

                    if (updateGuideLines)
                    {
                        // The styler may replace the guide-line shapes through the ref arguments.
                        _styler?.UpdateGuideLines(envAlignment, ref GuideLineFirstShape, ref GuideLineSecondShape);
                    }
                }
            }
            catch (Exception)
            {
            }

            if (tr2.HasStarted())
            {
                tr2.Commit();
            }

            // Runs after the commit: the overlay is redrawn at each highlighted control point's
            // raised position.
            foreach (ControlPoint controlPoint in envAlignment.Structure.ControlPoints.Where(static x => x.IsHighlighted))
            {
                double elevation = controlPoint.GetElevation();
                XYZ point = controlPoint.Position.Flat(elevation);
                OverlayController?.Refresh(controlPoint.Guid, point);
            }
        }

        /// <summary>
        /// Deletes every segment shape and empties the list, so the next SynchronizationModel
        /// creates a fresh shape for each segment. A delete failure is ignored and the list is
        /// still emptied.
        /// </summary>
        public void ClearSegmentsDirectShapes()
        {
            Transaction tr = new(ModeDocument);
            if (!ModeDocument.IsModifiable)
            {
                tr.Start(LanguageResource.TransactionName);
            }

            try
            {
                List<ElementId> elementsForDelete = SegmentShapes.Where(static x => x != null).Select(x => x.Id).ToList();
                ModeDocument.Delete(elementsForDelete);
            }
            catch
            {
            }

            SegmentShapes = [];

            if (tr.HasStarted())
            {
                tr.Commit();
            }
        }

        /// <summary>
        /// Applies one edit to envAlignment, syncs the shapes, repositions the gizmo or vertex
        /// handles and refreshes the panels. For any operation other than None, it also records a
        /// state and makes envAlignment the current Alignment. On an exception its own transaction
        /// is rolled back.
        /// </summary>
        public void Update(EnvAlignment envAlignment, XYZ newPosition, IAlignmentElement alignmentElement, AlignmentGeometryOperations operation, bool verticalMoveControlPoint = false, bool isMouseMove = false, bool updateGizmo = true, bool updateUI = true)
        {
            Transaction tr = null;
            try
            {
                if (envAlignment == null)
                {
                    return;
                }

                tr = new(ModeDocument);
                if (!ModeDocument.IsModifiable)
                {
                    tr.Start(LanguageResource.TransactionName);
                }

                if (alignmentElement is VertexPoint vertexPointForReevaluateOtherVertexPoints)
                {
                    // Vertex edit: every vertex point at the same station, plus the point itself,
                    // is set to newPosition.Z. Duplicates are removed by Guid. Then the structure
                    // is rebuilt.
                    List<VertexPoint> affectedBaseVertexPoints = envAlignment.Structure.GetAllVertexPoints().Where(x => x.Station.Equals(vertexPointForReevaluateOtherVertexPoints.Station)).ToList();
                    affectedBaseVertexPoints.Add(vertexPointForReevaluateOtherVertexPoints);
                    foreach (VertexPoint vertexPoint in affectedBaseVertexPoints.GroupBy(x => x.Guid).Select(static x => x.First()))
                    {
                        vertexPoint.SetElevation(newPosition.Z);
                    }
                    envAlignment.Structure?.RebuildAlignment();
                }
                else if (alignmentElement is ControlPoint shallowControlPoint)
                {
                    if (verticalMoveControlPoint)
                    {
                        // Vertical control-point move: its base vertex points and the user vertex
                        // points between them shift by the new Z minus the control point's center
                        // Z. Example: center 10 and target 12.5 add 2.5 to each.
                        double deltaZ = newPosition.Z - shallowControlPoint.GetCenter().Z;
                        List<VertexPoint> affectedBaseVertexPoints = new();
                        affectedBaseVertexPoints.AddRange(shallowControlPoint.BaseVertexPoints);
                        affectedBaseVertexPoints.AddRange(envAlignment.Structure.GetUserVertexPointsBetweenBase(shallowControlPoint.BaseVertexPoints));
                        foreach (VertexPoint vertexPoint in affectedBaseVertexPoints.GroupBy(x => x.Guid).Select(static x => x.First()))
                        {
                            vertexPoint.SetElevation(vertexPoint.Position.Z + deltaZ);
                        }
                    }
                    else
                    {
                        // Any other control-point move goes through ChangeControlPointPosition.
                        envAlignment.Structure?.ChangeControlPointPosition(shallowControlPoint, newPosition);
                    }
                }

                SynchronizationModel(envAlignment, updateGuideLines: true, isMouseMove);

                // With no element, the arrows follow the selected segment's center and the vertex
                // handles are removed.
                if (alignmentElement == null)
                {
                    if (_controller?._segmentInstance?.Element?.IsValidObject == true)
                    {
                        Arrows?.Update(_controller?._segmentInstance?.GetCenter(), _controller, _currentSelectedElements, true, isMouseMove);
                        Vertices?.Delete();
                    }
                }
                else
                {
                    // A control point carries the arrows at its raised position, but only when
                    // updateGizmo is set.
                    if (alignmentElement is ControlPoint controlPoint && updateGizmo)
                    {
                        double elevation = controlPoint.GetElevation();
                        XYZ point = controlPoint.Position.Flat(elevation);
                        Arrows?.Update(point, _controller, _currentSelectedElements, false, isMouseMove);
                    }
                    else if (alignmentElement is VertexPoint)
                    {
                        // A vertex point shows the segment arrows when a segment is selected. It
                        // shows its own handle when there is no multi-selection, and otherwise has
                        // no handle.
                        if (_controller?._segmentInstance?.Element?.IsValidObject == true)
                        {
                            Arrows?.Update(_controller?._segmentInstance?.GetCenter(), _controller, _currentSelectedElements, true, isMouseMove);
                            Vertices?.Delete();
                        }
                        else if (!_controller.ElementsAfterSelection.Any())
                        {
                            Vertices?.Update(alignmentElement as VertexPoint, _currentSelectedElements);
                        }
                        else
                        {
                            Vertices?.Delete();
                        }
                    }
                }

                // Panel fields reflect the edited element: elevation, vertical arc radius and
                // station for a vertex point, and arc radius for a control point.
                if (updateUI)
                {
                    if (alignmentElement is VertexPoint vertexPoint)
                    {
                        _selectedVertexPanel?.UpdateVertexElevationField(vertexPoint.Position.Z);
                        _selectedVertexPanel?.UpdateVerticalArcRadiusField(vertexPoint.CurveParameters.TransitionCreationOptions.Radius);
                        _selectedVertexPanel?.UpdateStationField(vertexPoint.Station);
                    }
                    else if (alignmentElement is ControlPoint controlPoint)
                    {
                        _selectedControlPointPanel?.UpdateArcRadiusField(controlPoint.CurveParameters.TransitionCreationOptions.Radius);
                    }
                }

                if (!operation.Equals(AlignmentGeometryOperations.None))
                {
                    AlignmentStatesManager.Add(ModeDocument, new AlignmentState(envAlignment, operation));
                    Alignment = envAlignment;
                }

                if (tr.HasStarted())
                {
                    tr.Commit();
                }
            }
            catch
            {
                if (tr?.GetStatus() == TransactionStatus.Started)
                    tr.RollBack();
            }
        }

        /// <summary>
        /// Pick filter for AddNewVertexPoint: accepts a point only when no vertex exists yet at the
        /// station that point projects to.
        /// </summary>
        private bool ReferencSelectionFilter(Reference reference, XYZ point)
        {
            double station = Alignment.Structure.GetStationByPoint(point, out TrajectoryCurve curve);
            return !Alignment.Structure.IsVertexExists(station);
        }

        /// <summary>
        /// Lets the user pick points on segment shapes, up to _operationRepeatCount times. Each
        /// attempt adds a user vertex point to a fresh clone and records it as the new Alignment. A
        /// rejected point shows an alert and throws, which is swallowed so the next attempt begins.
        /// Cancelling the pick resets the panel and ends the operation.
        /// </summary>
        public void AddNewVertexPoint()
        {
            for (int attempt = 0; attempt < _operationRepeatCount; attempt++)
            {
                _editModePanel?.EnableAddVertexPointOperation();

                try
                {
                    EnvAlignment cloneAlignment = Alignment?.Clone();
                    ModeUiDocument?.SetGraphicalView();
                    Reference vertexPointReference = ModeUiDocument.Selection.PickObject(ObjectType.PointOnElement, new SelectionFilters.DirectShapeFilter(ModeDocument, SegmentShapes, ReferencSelectionFilter), LanguageResource.VertexPointElementSelectionPrompt);

                    // A pick that lands exactly on an existing vertex point shows the alert and
                    // starts the next attempt.
                    bool maxVertexIsReached = cloneAlignment.Structure.GetAllVertexPoints().Any(x => x.Position.IsAlmostEqualTo(vertexPointReference.GlobalPoint));
                    if (maxVertexIsReached)
                    {
                        UIControlHandler.Window?.Disable();
                        TaskDialog.Show(LanguageResource.AlertDialogCaption, LanguageResource.VertexCount300Alert);
                        UIControlHandler.Window?.Enable();
                        throw new Exception();
                    }

                    double station = cloneAlignment.Structure.GetStationByPoint(vertexPointReference.GlobalPoint, out TrajectoryCurve trajectoryCurveOnPick);

                    if (trajectoryCurveOnPick != null)
                    {
                        // The vertex point is added on the trajectory curve under the pick. A null
                        // result, or no curve at the pick, shows an alert and retries.
                        VertexPoint addedVertexPoint = cloneAlignment.Structure?.AddVertexPoint(trajectoryCurveOnPick, vertexPointReference.GlobalPoint, null, true);

                        if (addedVertexPoint == null)
                        {
                            _controller.SelectedDirectShape = null;
                            UIControlHandler.Window?.Disable();
                            TaskDialog.Show(LanguageResource.AlertDialogCaption, LanguageResource.VertexCreateAlert);
                            UIControlHandler.Window?.Enable();
                            throw new Exception();
                        }

                        _styler?.CreateUserVertexPoint(addedVertexPoint);

                        // The marker is created before the sync. The state is recorded with
                        // AddVertexPoint before the clone becomes current.
                        SynchronizationModel(cloneAlignment, updateGuideLines: true, false);
                        _controller.SelectedDirectShape = null;

                        AlignmentStatesManager.Add(ModeDocument, new AlignmentState(cloneAlignment, AlignmentGeometryOperations.AddVertexPoint));
                        Alignment = cloneAlignment;
                    }
                    else
                    {
                        _controller.SelectedDirectShape = null;
                        UIControlHandler.Window?.Disable();
                        TaskDialog.Show(LanguageResource.AlertDialogCaption, LanguageResource.VertexCreateAlert);
                        UIControlHandler.Window?.Enable();
                        throw new Exception();
                    }
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    _editModePanel?.ResetOperation();
                    return;
                }
                catch
                {
                }
                finally
                {
                    // Runs on every attempt, including a cancelled one: selection cleared, filter
                    // reset, overlay cleared.
                    _controller.SelectedDirectShape = null;
                    _segmentFilter?.Reset();
                    OverlayController?.ClearTemporaryGraphics();
                }
            }
        }

        /// <summary>
        /// Lets the user pick user-vertex markers, up to _operationRepeatCount times. Each pick
        /// removes the matching user vertex point from a fresh clone, deletes its marker, syncs and
        /// records the state. A marker with no matching user vertex point returns at once.
        /// </summary>
        public void RemoveVertexPoint()
        {
            for (int attempt = 0; attempt < _operationRepeatCount; attempt++)
            {
                _editModePanel?.EnableRemoveVertexPointOperation();
                Transaction tr = null;

                try
                {
                    EnvAlignment cloneAlignment = Alignment?.Clone();
                    ModeUiDocument?.SetGraphicalView();
                    DirectShape elementMarkerDirectShape = ModeDocument.GetElement(ModeUiDocument.Selection.PickObject(ObjectType.Element, new SelectionFilters.UserVertexFilter(cloneAlignment), LanguageResource.VertexPointRemovalSelectionPrompt)) as DirectShape;

                    VertexPoint vertexPoint = cloneAlignment.Structure.UserVertexPoints.FirstOrDefault(x => x.Element != null && x.Element.Id.Equals(elementMarkerDirectShape.Id));

                    if (vertexPoint == null)
                    {
                        return;
                    }

                    tr = new(ModeDocument);

                    if (!ModeDocument.IsModifiable)
                    {
                        tr.Start(LanguageResource.TransactionName);
                    }

                    // The model point is removed first. Its marker is then deleted inside the same
                    // transaction that the sync joins.
                    cloneAlignment?.Structure?.RemoveVertexPoint(vertexPoint);

                    if (vertexPoint?.Element?.IsValidObject == true)
                    {
                        ModeDocument?.Delete([vertexPoint.Element.Id]);
                    }

                    SynchronizationModel(cloneAlignment, updateGuideLines: true, false);

                    if (tr.HasStarted())
                    {
                        tr.Commit();
                    }

                    AlignmentStatesManager.Add(ModeDocument, new AlignmentState(cloneAlignment, AlignmentGeometryOperations.RemoveVertexPoint));
                    Alignment = cloneAlignment;
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    _editModePanel?.ResetOperation();
                    return;
                }
                catch
                {
                }
                finally
                {
                    // A transaction left open by a failure is rolled back. The panel is reset
                    // after every attempt, not only on cancel.
                    if (tr?.GetStatus() == TransactionStatus.Started)
                        tr.RollBack();

                    _controller.SelectedDirectShape = null;
                    _editModePanel?.ResetOperation();
                    OverlayController?.ClearTemporaryGraphics();
                }
            }
        }

        /// <summary>
        /// Pick filter for AddControlPoint: rejects a point lying on any control point's position
        /// or any vertex point's position.
        /// </summary>
        private bool SelectionFilter(Reference reference, XYZ point)
        {
            return !Alignment.Structure.ControlPoints.Any(x => x.Position.IsAlmostEqualTo(point)) &&
                !Alignment.Structure.GetAllVertexPoints().Any(x => x.Position.IsAlmostEqualTo(point));
        }

        /// <summary>
        /// Lets the user place control points, up to _operationRepeatCount times. Each attempt
        /// draws the clone's control lines as one temporary shape, picks a point on it and adds a
        /// control point on the matching line. It then creates the new markers and deletes those of
        /// removed vertex points. Update with AddControlPoint records the state and makes the clone
        /// current. The temporary shape is deleted after every attempt.
        /// </summary>
        public void AddControlPoint()
        {
            for (int attempt = 0; attempt < _operationRepeatCount; attempt++)
            {
                _editModePanel?.EnableAddControlPointOperation();

                EnvAlignment cloneAlignment = Alignment?.Clone();

                cloneAlignment?.Structure?.CreateControlLines();

                // Only each control line's FlatLine is offered for picking. Null lines are
                // dropped.
                List<Curve> controlLinesToPick = cloneAlignment?.Structure?.ControlLines?.SelectMany(x => new[] { x.FlatLine }).Where(x => x != null).Cast<Curve>().ToList();

                Transaction tr2 = new(ModeDocument);

                if (!ModeDocument.IsModifiable)
                {
                    tr2.Start(LanguageResource.TransactionName);
                }

                DirectShape elementDirectShape = DirectShapeFactory.CreateFromCurves(ModeDocument, controlLinesToPick, LanguageResource.ControlLinesElementMarkerSuffix, SegmentShapeCategory);
                if (elementDirectShape != null)
                {
                    elementDirectShape.SetPresentationType(true);
                }

                OverrideGraphicSettings overrideGraphicSettings = new();
                bool isValidObject = ModeUiDocument?.ActiveGraphicalView?.IsValidObject == true;

                if (isValidObject)
                {
                    // Each segment shape's current override from the active view gets halftone and
                    // is applied to the opened views. When no view is valid, the previous settings
                    // are reused.
                    overrideGraphicSettings = ModeUiDocument.ActiveGraphicalView.GetElementOverrides(elementDirectShape.Id);
                }

                foreach (DirectShape list in SegmentShapes.Where(static x => x != null))
                {
                    isValidObject = ModeUiDocument?.ActiveGraphicalView?.IsValidObject == true;

                    if (isValidObject)
                    {
                        overrideGraphicSettings = ModeUiDocument.ActiveGraphicalView.GetElementOverrides(list.Id);
                    }

                    overrideGraphicSettings.SetHalftone(true);

                    ModeUiDocument.SetOverrideGraphicsOnOpenedViews(list, overrideGraphicSettings, false);
                }

                if (tr2.HasStarted())
                {
                    tr2.Commit();
                }

                try
                {
                    ModeUiDocument?.SetGraphicalView();

                    Reference pickedReference = ModeUiDocument.Selection.PickObject(ObjectType.PointOnElement, new SelectionFilters.DirectShapeFilter(ModeDocument, new List<DirectShape>() { elementDirectShape }, SelectionFilter), LanguageResource.ControlPointElementSelectionPrompt);
                    // A point whose plan position matches an existing control point shows the
                    // alert and starts the next attempt.
                    bool maxControlPointsIsReached = cloneAlignment.Structure.ControlPoints.Any(x => x.Position.IsAlmostEqualTo(pickedReference.GlobalPoint.Flat(0)));

                    if (maxControlPointsIsReached)
                    {
                        UIControlHandler.Window?.Disable();
                        TaskDialog.Show(LanguageResource.AlertDialogCaption, LanguageResource.ControlPointCount300Alert);
                        UIControlHandler.Window?.Enable();
                        throw new Exception();
                    }

                    // The picked line is matched to a control line whose FlatLine compares Equal
                    // under Intersect. No match shows an alert and retries.
                    Line sel = ModeDocument.GetElement(pickedReference).GetGeometryObjectFromReference(pickedReference) as Line;
                    ControlLine earliestControlLine = cloneAlignment.Structure.ControlLines.FirstOrDefault(x => x.FlatLine is Line line && sel != null && line.Intersect(sel) == SetComparisonResult.Equal);

                    if (earliestControlLine == null)
                    {
                        UIControlHandler.Window?.Disable();
                        TaskDialog.Show(LanguageResource.AlertDialogCaption, LanguageResource.ControlLineCreateAlert);
                        UIControlHandler.Window?.Enable();
                        throw new Exception();
                    }

                    List<VertexPoint> removeVertexPoints;
                    // Returns the added control point and lists the vertex points it displaced. A
                    // null result shows an alert and retries.
                    ControlPoint deletedControlPoint = cloneAlignment.Structure.AddControlPoint(earliestControlLine, pickedReference.GlobalPoint, out removeVertexPoints);

                    if (deletedControlPoint == null)
                    {
                        _controller.SelectedDirectShape = null;
                        UIControlHandler.Window?.Disable();
                        TaskDialog.Show(LanguageResource.AlertDialogCaption, LanguageResource.ControlLineCreateAlert);
                        UIControlHandler.Window?.Enable();
                        throw new Exception();
                    }

                    Transaction tr3 = new(ModeDocument);
                    if (!ModeDocument.IsModifiable)
                    {
                        tr3.Start(LanguageResource.TransactionName);
                    }

                    foreach (VertexPoint vertexPoint in deletedControlPoint.BaseVertexPoints)
                    {
                        _styler?.CreateBaseVertexPoint(vertexPoint);
                    }

                    // The control-point marker sits at the plan position raised to the picked Z,
                    // and the overlay highlights it there.
                    XYZ flatPosition = deletedControlPoint.Position.Flat(pickedReference.GlobalPoint.Z);
                    _styler?.CreateControlPoint(deletedControlPoint, flatPosition, false);

                    ModeDocument.Delete(removeVertexPoints.Where(static x => x != null).Select(x => x.Element.Id).ToList());

                    if (tr3.HasStarted())
                    {
                        tr3.Commit();
                    }

                    Update(cloneAlignment, deletedControlPoint.Position, deletedControlPoint, AlignmentGeometryOperations.AddControlPoint, false, false, true, true);

                    _controller.SelectedDirectShape = null;
                    OverlayController?.HighlightControlPoint(deletedControlPoint.Guid, flatPosition);
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    _editModePanel?.ResetOperation();

                    return;
                }
                catch
                {
                }
                finally
                {
                    // The temporary control-line shape is deleted on every exit from the attempt,
                    // in a transaction of its own when needed.
                    if (elementDirectShape?.IsValidObject == true)
                    {
                        Transaction tr4 = new(ModeDocument);

                        if (!ModeDocument.IsModifiable)
                        {
                            tr4.Start(LanguageResource.TransactionName);
                        }

                        ModeDocument?.Delete([elementDirectShape.Id]);

                        if (tr4.HasStarted())
                        {
                            tr4.Commit();
                        }
                    }

                    _controller.SelectedDirectShape = null;
                    _segmentFilter?.Reset();
                    OverlayController?.ClearTemporaryGraphics();
                }
            }
        }

        /// <summary>
        /// Lets the user pick control-point markers, up to _operationRepeatCount times. Each pick
        /// removes the control point from a fresh clone and deletes its marker, its base vertex
        /// markers and those of removed base vertices. It then syncs, refreshes the control point
        /// the removal changed, and records the state.
        /// </summary>
        public void RemoveControlPoint()
        {
            for (int attempt = 0; attempt < _operationRepeatCount; attempt++)
            {
                _editModePanel?.EnableRemoveControlPointOperation();

                try
                {
                    EnvAlignment cloneAlignment = Alignment?.Clone();
                    ModeUiDocument?.SetGraphicalView();
                    DirectShape elementMarkerDirectShape = ModeDocument.GetElement(ModeUiDocument.Selection.PickObject(ObjectType.Element, new SelectionFilters.NonBoundaryPointFilter(cloneAlignment), LanguageResource.ControlPointRemovalSelectionPrompt)) as DirectShape;
                    ControlPoint controlPoint = cloneAlignment.Structure.ControlPoints.FirstOrDefault(x => x.Element != null && x.Element.Id.Equals(elementMarkerDirectShape.Id));

                    // The removal returns the base vertex points it dropped and the control point
                    // it changed, which may be null.
                    List<VertexPoint> removedBaseVertexPoints = cloneAlignment.Structure.RemoveControlPoint(controlPoint, out ControlPoint changedControlPoint);

                    Transaction tr = new(ModeDocument);
                    if (!ModeDocument.IsModifiable)
                    {
                        tr.Start(LanguageResource.TransactionName);
                    }

                    // The delete list takes the control point's marker and every base vertex
                    // marker, minus null entries.
                    List<Element> elementsForDelete = new()
                    {
                        controlPoint.Element
                    };
                    elementsForDelete.AddRange(controlPoint.BaseVertexPoints.Select(static x => x.Element).ToList());
                    elementsForDelete.AddRange(removedBaseVertexPoints.Select(x => x.Element).ToList());
                    elementsForDelete = elementsForDelete.Where(static x => x != null).ToList();

                    ModeDocument?.Delete(elementsForDelete.Select(x => x.Id).ToList());
                    SynchronizationModel(cloneAlignment, updateGuideLines: true, false);

                    if (tr.HasStarted())
                    {
                        tr.Commit();
                    }

                    if (changedControlPoint != null)
                    {
                        try
                        {
                            // Update runs with operation None, so it only refreshes markers and
                            // the gizmo for the changed point. Its failures are ignored, and the
                            // state below is still recorded.
                            Update(cloneAlignment, changedControlPoint.Position, changedControlPoint, AlignmentGeometryOperations.None, false, false, true, true);
                        }
                        catch
                        {
                        }
                    }

                    AlignmentStatesManager.Add(ModeDocument, new AlignmentState(cloneAlignment, AlignmentGeometryOperations.RemoveControlPoint));
                    Alignment = cloneAlignment;
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    _editModePanel?.ResetOperation();

                    return;
                }
                catch
                {
                }
                finally
                {
                    _controller.SelectedDirectShape = null;
                    _segmentFilter?.Reset();
                    OverlayController?.ClearTemporaryGraphics();
                }
            }
        }

        /// <summary>
        /// Sets every vertex elevation on a straight line between the elevations at normalized
        /// parameters 0 and 1, by station. Example: 100 and 110 with length 200 put station 50 at
        /// 102.5. Update with Interpolate then records the state and makes the clone current.
        /// </summary>
        public void Interpolate()
        {
            UIControlHandler.Window?.Disable();
            EnvAlignment cloneAlignment = Alignment?.Clone();

            double firstElevation = cloneAlignment.Structure.GetElevationByNormalizatedParameter(0);
            double lastElevation = cloneAlignment.Structure.GetElevationByNormalizatedParameter(1);

            List<VertexPoint> interpolatedVertexPoints = cloneAlignment.Structure.GetAllVertexPoints();

            foreach (VertexPoint vertexPoint in interpolatedVertexPoints)
            {
                double interpolatedElevation = firstElevation + vertexPoint.Station / cloneAlignment.Structure.TrajectoryLength * (lastElevation - firstElevation);
                vertexPoint.SetElevation(interpolatedElevation);
            }

            Update(cloneAlignment, cloneAlignment.Structure.BaseVertexPoints.FirstOrDefault().Position, cloneAlignment.Structure.BaseVertexPoints.FirstOrDefault(), AlignmentGeometryOperations.Interpolate, false, false, true, true);

            _controller.SelectedDirectShape = null;

            _segmentFilter?.Reset();

            OverlayController?.ClearTemporaryGraphics();

            UIControlHandler.Window?.Enable();
        }

        /// <summary>
        /// Interpolates over a run of selected segments. They are ordered by Index and must be
        /// consecutive. The end points are the first segment's first base point and the last
        /// segment's last base point. Vertex points strictly between them get linear elevations,
        /// and the end points keep theirs.
        /// </summary>
        public void InterpolateSegments()
        {
            var orededSelection = _controller.ElementsAfterSelection.OfType<AlignmentSegment>().OrderBy(static x => x.Index);
            bool selectionIsEmpty = !orededSelection.Any();
            bool isNotSequential = !orededSelection.Select(static x => x.Index).IsSequential();

            if (selectionIsEmpty || isNotSequential)
            {
                return;
            }

            UIControlHandler.Window?.Disable();
            EnvAlignment cloneAlignment = Alignment?.Clone();

            List<VertexPoint> vertexPoints = cloneAlignment.Structure.GetAllVertexPoints();

            VertexPoint firstPoint = vertexPoints.FirstOrDefault(x => x.Guid.Equals(orededSelection.First().BaseGuids.First()));
            VertexPoint lastPoint = vertexPoints.FirstOrDefault(x => x.Guid.Equals(orededSelection.Last().BaseGuids.Last()));

            bool endPointsIsNull = firstPoint == null || lastPoint == null;

            if (endPointsIsNull)
            {
                return;
            }

            vertexPoints = vertexPoints.Where(x => x.Station > firstPoint.Station && x.Station < lastPoint.Station).ToList();

            double deltaStation = Math.Abs(lastPoint.Station - firstPoint.Station);

            foreach (VertexPoint vertexPoint in vertexPoints)
            {
                // Example: ends at station 0 z 10 and station 40 z 18, so a vertex at station 10
                // gets k 0.25 and z 12.
                double k = (vertexPoint.Station - firstPoint.Station) / deltaStation;
                double interpolatedElevation = firstPoint.Position.Z + k * (lastPoint.Position.Z - firstPoint.Position.Z);
                vertexPoint.SetElevation(interpolatedElevation);
            }

            Update(cloneAlignment, cloneAlignment.Structure.BaseVertexPoints.First().Position, cloneAlignment.Structure.BaseVertexPoints.FirstOrDefault(), AlignmentGeometryOperations.InterpolateSegments, false, false, true, true);

            _controller.ElementsAfterSelection = [];
            _controller.SelectedDirectShape = null;

            _segmentFilter?.Reset();

            OverlayController?.ClearTemporaryGraphics();

            UIControlHandler.Window?.Enable();
        }

        /// <summary>
        /// Same interpolation between the first and last selected vertex points, ordered by station
        /// and then by Z. The selection must pass the controller's sequence check. Endpoint
        /// stations and elevations come from the selection, while the points changed are the
        /// clone's. The state is recorded under the InterpolateSegments key.
        /// </summary>
        public void InterpolateVertices()
        {
            List<VertexPoint> vertexes = _controller.ElementsAfterSelection.OfType<VertexPoint>().OrderBy(static x => x.Station).ThenBy(static x => x.Position.Z).ToList();
            if (!vertexes.Any() || !_controller.IsSequential(vertexes))
            {
                return;
            }

            UIControlHandler.Window?.Disable();
            EnvAlignment cloneAlignment = Alignment?.Clone();

            VertexPoint firstPoint = vertexes.FirstOrDefault();
            VertexPoint lastPoint = vertexes.LastOrDefault();

            if (firstPoint == null || lastPoint == null)
            {
                return;
            }

            vertexes = cloneAlignment.Structure.GetAllVertexPoints();
            vertexes = vertexes.Where(x => x.Station > firstPoint.Station && x.Station < lastPoint.Station).ToList();

            double deltaStation = Math.Abs(lastPoint.Station - firstPoint.Station);

            foreach (VertexPoint vertexPoint in vertexes)
            {
                double k = (vertexPoint.Station - firstPoint.Station) / deltaStation;
                double interpolatedElevation = firstPoint.Position.Z + k * (lastPoint.Position.Z - firstPoint.Position.Z);
                vertexPoint.SetElevation(interpolatedElevation);
            }

            Update(cloneAlignment, cloneAlignment.Structure.BaseVertexPoints.FirstOrDefault().Position, cloneAlignment.Structure.BaseVertexPoints.FirstOrDefault(), AlignmentGeometryOperations.InterpolateSegments, false, false, true, true);

            _controller.ElementsAfterSelection = [];
            _controller.SelectedDirectShape = null;

            _segmentFilter?.Reset();

            OverlayController?.ClearTemporaryGraphics();

            UIControlHandler.Window?.Enable();
        }

        /// <summary>
        /// Reverses the alignment on a clone. All segment shapes are deleted and rebuilt so shape i
        /// again matches segment i in the new order. The state is then recorded and the preview
        /// shapes updated.
        /// </summary>
        public void Flip()
        {
            UIControlHandler.Window?.Disable();
            EnvAlignment cloneAlignment = Alignment?.Clone();

            cloneAlignment?.Flip();

            ClearSegmentsDirectShapes();
            SynchronizationModel(cloneAlignment, updateGuideLines: true, false);

            _controller.SelectedDirectShape = null;

            AlignmentStatesManager.Add(ModeDocument, new AlignmentState(cloneAlignment, AlignmentGeometryOperations.Flip));
            Alignment = cloneAlignment;

            PreviewShapes.Update(ModeDocument, Alignment, false);

            _segmentFilter?.Reset();

            OverlayController?.ClearTemporaryGraphics();

            UIControlHandler.Window?.Enable();
        }

        /// <summary>
        /// Both view predicates compare a UIView's id with the active graphical view's id.
        /// </summary>
        private bool IsActiveView(UIView x) => x.ViewId.Equals(ModeUiDocument.ActiveGraphicalView.Id);

        /// <summary>
        /// These predicates require the controller's matching instance to be non-null.
        /// </summary>
        private bool IsSelectedControlPoint(ControlPoint x) => x.Guid.Equals(_controller._controlPointInstance.Guid);

        private bool IsSelectedVertexPoint(VertexPoint x) => x.Guid.Equals(_controller._vertexPointInstance.Guid);

        private bool IsActiveUIView(UIView x) => x.ViewId.Equals(ModeUiDocument.ActiveGraphicalView.Id);

        private bool IsSelectedSegmentGuid(Guid x) => _controller._segmentInstance.BaseGuids.Contains(x);

        /// <summary>
        /// The cast requires every multi-selected element to be a control point. MouseMove checks
        /// this before using the predicate.
        /// </summary>
        private bool IsMultiSelectedControlPoint(ControlPoint x)
        {
            return _controller.MultiSelectedElements.Cast<ControlPoint>().Any(y => y.Guid.Equals(x.Guid));
        }

        private bool IsNotSelectedControlPoint(ControlPoint x) => !x.Guid.Equals(_controller._controlPointInstance.Guid);
    }
}
