/*
 * Runs an interactive Revit session for drawing an alignment. Start loads the active alignment,
 * empties its curve lists and opens a transaction group, then alternates between letting the
 * AlignmentDrawer draw and showing a waiting pick prompt. When that prompt is cancelled, the
 * session either ends or, if ToolSelection is set, shows temporary DirectShape helper points at
 * the alignment's open ends so the user can pick where to continue. Picking the start end reverses
 * the alignment. At the end the group is rolled back, the direction is restored and arcs get short
 * connecting lines, and the result is built and passed to edit or default mode. Static fields hold
 * the state shared with the panel, the drawer and the UI controller.
 */
using PointCloudAnalyzer.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using AlignmentCreator.MVVM.Views.UserControls.Panels;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.Core;
using AlignmentCreator.Common.Modes.Core.Handles;
using AlignmentCreator.Common.Modes.DrawingMode.Data.InternalAlignmentDrawer;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;
using AlignmentCreator.Common.States.DrawerStates;
using AlignmentCreator.ViewsProcessing;
using AlignmentCreator.Common.States.AlignmentStates;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Others;
using System.Windows;
namespace AlignmentCreator.Common.Modes.DrawingMode.Management
{
    /// <summary>
    /// Alignment mode used for drawing. It supplies no gizmo arrows or vertex handles, and most of
    /// its state is static so other components can read it without holding an instance.
    /// </summary>
    public class DrawingMode : IAlignmentMode
    {
        /// <summary>
        /// Shared across instances; each construction replaces it with a new panel bound to that
        /// instance.
        /// </summary>
        public static DrawingModePanel DrawingModePanel;
        private Document document;
        private UIDocument uiDocument;
        public EnvAlignment EnvAlignment;
        /// <summary>
        /// Set to DrawingState while the drawer runs and to WaitingState while the end-point prompt
        /// is shown.
        /// </summary>
        public static DrawingModeState ActiveState = DrawingModeState.DrawingState;
        private static ToolCurveType _activeDrawingTool = ToolCurveType.None;
        /// <summary>
        /// Created by the constructor. Every ActiveDrawingTool assignment writes into this drawer's
        /// options.
        /// </summary>
        private static AlignmentDrawer _alignmentDrawer;
        /// <summary>
        /// Controls both loops in Start: Start sets it to true, and clearing it ends the session at
        /// the next check.
        /// </summary>
        public static bool IsEnabled = false;
        /// <summary>
        /// Reset to false at the start of each drawing pass. The end-point selection runs only if
        /// it is true when the waiting prompt is cancelled; otherwise the session ends.
        /// </summary>
        public static bool ToolSelection = false;
        /// <summary>
        /// True only while the user is picking one of the helper end points; the finally block
        /// always clears it again.
        /// </summary>
        public static bool SelectionEndPointsMode = false;

        /// <summary>
        /// Builds the UIDocument, panel and drawer. Assigning Lines to ActiveDrawingTool goes
        /// through the property setter, so the drawer options and view model receive it right away.
        /// IsEnabled stays false until Start runs.
        /// </summary>
        public DrawingMode(Document doc)
        {
            document = doc;
            uiDocument = new UIDocument(doc);
            DrawingModePanel = new DrawingModePanel(doc, this);
            _alignmentDrawer = new AlignmentDrawer(document, this, null);
            ActiveState = DrawingModeState.DrawingState;
            ActiveDrawingTool = ToolCurveType.Lines;
            IsEnabled = false;
        }

        public GizmoArrows GetGizmoArrows()
        {
            return null;
        }

        public VertexHandles GetVertexHandles()
        {
            return null;
        }

        public EnvAlignment GetEnvAlignment()
        {
            return EnvAlignment;
        }

        public UIAlignmentModes GetUIModeDefinition()
        {
            return UIAlignmentModes.DrawingMode;
        }

        public void LoadEnvAlignment(EnvAlignment envAlignment)
        {
            EnvAlignment = envAlignment;
        }

        /// <summary>
        /// Does nothing when the controller has no view model.
        /// </summary>
        public void SetUIPanel(System.Windows.Controls.UserControl panel)
        {
            UIControlHandler.ViewModel?.SetModePanel(panel, false);
        }

        /// <summary>
        /// Loads the alignment and then cancels any pending selection through WindowTools.
        /// </summary>
        public void SetState(EnvAlignment envAlignment)
        {
            LoadEnvAlignment(envAlignment);
            WindowTools.CancelSelection(true);
        }

        /// <summary>
        /// Each assignment is pushed to the drawer options and the view model. That includes the
        /// None set while waiting, which is later read back to decide whether the session ends.
        /// </summary>
        public static ToolCurveType ActiveDrawingTool
        {
            get => _activeDrawingTool;
            set
            {
                _activeDrawingTool = value;
                ReloadDrawerOptions();
                UIControlHandler.ViewModel?.ChangeActiveTool(value);
            }
        }

        /// <summary>
        /// Blocks until the drawing session ends, then hands the resulting alignment to the next
        /// mode.
        /// </summary>
        public void Start()
        {
            LoadEnvAlignment(AlignmentStatesManager.ActiveState?.EnvAlignment);
            // Stores a clone of the active alignment, paired with CurveType.None, as the drawer's
            // initial state.
            DrawerStatesManager.InitialState = new DrawerState(AlignmentStatesManager.ActiveState?.EnvAlignment.Clone(), CurveType.None);
            UIControlHandler.EscSentProgrammatically = false;
            IsEnabled = true;
            ReloadDrawerOptions();
            SetUIPanel(DrawingModePanel);
            ActiveDrawingTool = ToolCurveType.Lines;
            // Drawing starts from empty lists on the loaded alignment object; the snapshot above
            // keeps the earlier copy.
            EnvAlignment.ControlledCurves = new List<ControlledCurve>();
            EnvAlignment.DrawingControlPoints = new List<DrawingPoint>();
            EnvAlignment.HorizontalCurves = new List<Curve>();

            // Every transaction in the session, including the helper points, runs inside this
            // group and is rolled back at the end. Only the in-memory EnvAlignment data survives,
            // and Build recreates the model geometry from it.
            using var tgMasterDrawing = new TransactionGroup(document, "Master Transaction");
            tgMasterDrawing.Start();
            // Each pass is one drawer run followed by one waiting step.
            while (IsEnabled)
            {
                ToolSelection = false;
                SelectionEndPointsMode = false;
                ActiveState = DrawingModeState.DrawingState;
                // While drawing, the tools panel is visible but disabled.
                if (DrawingModePanel.ToolsPanel is { } selectionToolPanel)
                {
                    selectionToolPanel.Visibility = Visibility.Visible;
                    selectionToolPanel.IsEnabled = false;
                }
                _alignmentDrawer?.Start();
                // A session disabled during the drawer run ends without showing the waiting
                // prompt.
                if (!IsEnabled)
                    break;
                // Normally runs once and breaks at the bottom. It repeats only after an Esc sent
                // by code, which shows the prompt again.
                while (true)
                {
                    ActiveState = DrawingModeState.WaitingState;
                    // If the tool is still None when the prompt is cancelled, the user picked no
                    // tool and the session ends.
                    ActiveDrawingTool = ToolCurveType.None;
                    if (DrawingModePanel.ToolsPanel is { } selectionToolPanel2)
                    {
                        selectionToolPanel2.Visibility = Visibility.Visible;
                        selectionToolPanel2.IsEnabled = true;
                    }
                    uiDocument?.SetGraphicalView();
                    try
                    {
                        // No object can satisfy an ObjectType.Nothing pick, so this step acts only
                        // when the prompt ends in OperationCanceledException.
                        uiDocument.Selection.PickObject(ObjectType.Nothing, LocalizationHelper.Translate("Select End Point"));
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                    {

                        // An Esc sent by code only refreshes the preview and shows the prompt
                        // again; the finally block below resets the flag.
                        if (UIControlHandler.EscSentProgrammatically)
                        {
                            _alignmentDrawer?.RefreshPreview();
                            continue;
                        }
                        if (DrawingModePanel.ToolsPanel is { } selectionToolPanel3)
                        {
                            selectionToolPanel3.Visibility = Visibility.Visible;
                            selectionToolPanel3.IsEnabled = false;
                        }

                        if (!IsEnabled)
                            break;
                        // A tool other than None means one was chosen from the panel while
                        // waiting.
                        if (ActiveDrawingTool.Equals(ToolCurveType.None))
                        {
                            IsEnabled = false;
                        }
                        else
                        {
                            // Offers the start of the first horizontal curve and the end of the
                            // last, with nulls dropped and duplicates collapsed. For example,
                            // curves A→B and B→C give [A, C], while a loop that returns to A gives
                            // [A].
                            var endPoints = new List<XYZ>
                                    {
                                        EnvAlignment?.HorizontalCurves?.FirstOrDefault()?.GetEndPoint(0),
                                        EnvAlignment?.HorizontalCurves?.LastOrDefault()?.GetEndPoint(1)
                                    }.Where(e => e != null)
                                    .DistinctXYZ(9);
                            // With no curves yet but some control points, only the last control
                            // point's position is offered.
                            var pointsToPick = !endPoints.Any() &&
                                               EnvAlignment?.DrawingControlPoints?.Any() == true;
                            if (pointsToPick)
                            {
                                endPoints = new List<XYZ>
                                        {
                                            EnvAlignment?.DrawingControlPoints?.Last().Position
                                        };
                            }
                            var holderPoints = new List<Element>();
                            if (endPoints.Any())
                            {
                                // Crear DirectShape del punto de ayuda
                                using (var t = new Transaction(document))
                                {
                                    t.Start("Helper DirectShape Base Points");
                                    foreach (var pt in endPoints)
                                    {
                                        // One DirectShape per end point, in a fixed built-in
                                        // category. Its geometry is a size-10 point in the magenta
                                        // wide line style when that style is valid, otherwise a
                                        // plain Revit Point.
                                        var pointShape = DirectShape.CreateElement(document,
                                            new ElementId((BuiltInCategory)(-2001012)));
                                        pointShape.SetPresentationType(true);
                                        pointShape?.SetName(LocalizationHelper.Translate("Helper Point"));
                                        GeometryObject pointGeom = null;
                                        if (AlignmentSetup.MagentaWideLineStyle.Item2?.IsValidObject == true)
                                        {
                                            pointGeom = pt.CreatePoint(AlignmentSetup.MagentaWideLineStyle.Item2.Id, 10);
                                        }

                                        if (pointGeom == null)
                                        {
                                            pointGeom = Autodesk.Revit.DB.Point.Create(pt);
                                        }
                                        pointShape?.SetShape(new List<GeometryObject> { pointGeom });
                                        holderPoints.Add(pointShape);
                                    }
                                    t.Commit();
                                }
                            }
                            // Without ToolSelection the session ends here, and any helper points
                            // are removed by the group rollback.
                            if (!ToolSelection)
                            {
                                IsEnabled = false;
                            }
                            else
                            {
                                // The selection runs only when every helper element was created.
                                if (holderPoints.Any() && holderPoints.All(e => e != null))
                                {
                                    SelectionEndPointsMode = true;
                                    try
                                    {


                                        uiDocument?.SetGraphicalView();
                                        // The ElementIdFilter limits the pick to the helper point
                                        // elements.
                                        var selectedElem = document.GetElement(uiDocument.Selection.PickObject(
                                            ObjectType.Element,
                                            new SelectionFilters.ElementIdFilter(holderPoints), LocalizationHelper.Translate("Select End Point")));
                                        // The picked location is read from the first Point
                                        // geometry of the chosen helper.
                                        var selectedPoint = selectedElem.GetGeometryObjects()
                                            .OfType<Autodesk.Revit.DB.Point>()
                                            .FirstOrDefault()?.Coord;
                                        // When both ends are offered, picking the first one means
                                        // continuing from the start. The alignment is reversed so
                                        // the drawer always appends at its last end.
                                        var isFirstPoint = endPoints.Count() > 1 && selectedPoint.IsAlmostEqualTo(endPoints.First());
                                        // For example, with ends [A, C], picking A sets
                                        // isFirstPoint and reverses the alignment, so the drawer
                                        // continues from A. With a single end point nothing is
                                        // reversed.
                                        if (isFirstPoint)
                                        {

                                            ReverseDrawerDirection(EnvAlignment);
                                        }
                                    }
                                    catch
                                    {

                                        // On a cancelled or failed pick, a disabled session leaves
                                        // the inner loop; otherwise continue shows the waiting
                                        // prompt again. The finally block runs in both cases.
                                        if (!IsEnabled)
                                            break;
                                        continue;
                                    }
                                    finally
                                    {
                                        SelectionEndPointsMode = false;
                                        // Helpers are deleted in their own transaction however the
                                        // pick ended: picked, cancelled or failed.
                                        using var tDelete = new Transaction(document);
                                        tDelete.Start("Delete helper base point");
                                        document.Delete(holderPoints
                                            .Where(e => e != null)
                                            .Select(e => e.Id).ToList());
                                        tDelete.Commit();
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Cleared on every exit from this step, so a stale programmatic-Esc flag
                        // cannot affect the next prompt.
                        UIControlHandler.EscSentProgrammatically = false;
                    }
                    // After one normal waiting step, control returns to the outer loop, which
                    // starts a new drawing pass only while IsEnabled is true.
                    break;
                }


                if (IsEnabled)
                    continue;
                break;
            }

            // The view is saved before the rollback and restored after it, so undoing the
            // session's transactions leaves the user's view where it was.
            var _vn = new ViewNavigator();
            _vn.Save(uiDocument);
            tgMasterDrawing.RollBack();
            _vn.Restore();

            // If the user continued from the start end, the alignment is reversed again here to
            // restore its original direction.
            if (EnvAlignment?.ControlledCurves?.Any() == true && EnvAlignment.IsReversed)
            {
                ReverseDrawerDirection(EnvAlignment);
            }
            ApplyConnectingLinesToClosed(EnvAlignment);
            // When the UI is closing, the alignment is only built, and only if it has curves; no
            // mode change follows.
            if (UIControlHandler.IsClosing)
            {
                if (EnvAlignment?.ControlledCurves?.Any() == true)
                {
                    EnvAlignment?.Build();
                }
                return;
            }

            // The drawn alignment becomes the initial and active alignment state. With curves it
            // is built and the UI switches to edit mode; without curves it returns to default
            // mode.
            AlignmentStatesManager.InitialState.EnvAlignment = EnvAlignment;
            AlignmentStatesManager.ActiveState = AlignmentStatesManager.InitialState;
            if (AlignmentStatesManager.ActiveState?.EnvAlignment?.ControlledCurves?.Any() == true)
            {
                AlignmentStatesManager.ActiveState?.EnvAlignment?.Build();
                UIControlHandler.ActiveMode = UIAlignmentModes.EditMode;
                UIControlHandler.Instance.Raise();
            }
            else
            {
                UIControlHandler.ActiveMode = UIAlignmentModes.DefaultMode;
                UIControlHandler.Instance.Raise();
            }
        }
        public void Stop()
        {
            UIControlHandler.EscSentProgrammatically = false;
            _alignmentDrawer?.Stop();
        }
        /// <summary>
        /// Reads the drawer's current options, replaces only the drawing tool, and writes them
        /// back.
        /// </summary>
        private static void ReloadDrawerOptions()
        {
            var options = _alignmentDrawer?.GetOptions();
            options.DrawingTool = ActiveDrawingTool;
            _alignmentDrawer?.SetOptions(options);
        }

        /// <summary>
        /// Toggles IsReversed and reverses the order of control points, controlled curves and
        /// horizontal curves, along with each curve's own geometry and guide lines. A→B, B→C
        /// becomes C→B, B→A, and a second call gives back the original order.
        /// </summary>
        private static void ReverseDrawerDirection(EnvAlignment envAlignment)
        {
            envAlignment.IsReversed = !envAlignment.IsReversed;
            envAlignment.DrawingControlPoints = envAlignment.DrawingControlPoints.AsEnumerable().Reverse().ToList();
            foreach (var controlledCurve in envAlignment.ControlledCurves)
            {
                controlledCurve.Curve = controlledCurve.Curve?.CreateReversed();
                controlledCurve.PointsGuideLinesAsPartOfPath =
                    controlledCurve.PointsGuideLinesAsPartOfPath.AsEnumerable().Reverse().ToList();
                controlledCurve.ControlPoints = controlledCurve.ControlPoints.AsEnumerable().Reverse().ToList();
                // Each guide line is flipped and the list order reversed, so the lines still run
                // head to tail in the new direction.
                controlledCurve.GuideLinesAsPreview = controlledCurve.GuideLinesAsPreview.Select(e => (Line)e.CreateReversed())
                    .ToList();
                controlledCurve.GuideLinesAsPreview = controlledCurve.GuideLinesAsPreview.AsEnumerable().Reverse().ToList();
                controlledCurve.FullGuideLines = controlledCurve.FullGuideLines.Select(e => (Line)e.CreateReversed()).ToList();
                controlledCurve.FullGuideLines = controlledCurve.FullGuideLines.AsEnumerable().Reverse().ToList();
            }
            envAlignment.ControlledCurves = envAlignment.ControlledCurves.AsEnumerable().Reverse().ToList();
            if (envAlignment?.HorizontalCurves?.Any() == true)
            {
                // Null horizontal curves are dropped before reversing.
                envAlignment.HorizontalCurves = envAlignment.HorizontalCurves
                    .Where(e => e != null).Select(e => e.CreateReversed()).ToList();
                envAlignment.HorizontalCurves = envAlignment.HorizontalCurves.AsEnumerable().Reverse().ToList();
            }
        }

        /// <summary>
        /// Rebuilds HorizontalCurves in three stages: split arcs, insert a short line where an arc
        /// follows an arc, then cut the final tessellation segment off a trailing arc and replace
        /// it with a line.
        /// </summary>
        private void ApplyConnectingLinesToClosed(EnvAlignment a)
        {
            // Works on clones. Lines are kept, arcs are split into halves (or kept whole if
            // SplitHalf returns nothing), and curves of any other type are not carried over.
            var originalCurves = a.HorizontalCurves.Select(e => e.Clone()).ToList();
            var temp = new List<Curve>();
            for (int i = 0; i < originalCurves.Count; i++)
            {
                if (originalCurves[i] is Line)
                {
                    temp.Add(originalCurves[i]);
                }
                else if (originalCurves[i] is Arc arc)
                {
                    var halves = arc.SplitHalf();
                    if (!halves.Any())
                    {
                        temp.Add(arc);
                    }
                    else
                    {
                        temp.AddRange(halves);
                    }
                }
            }

            var newListHC = new List<Curve>();
            Curve prevCurve = null;
            // When an arc follows an arc, including two halves of one arc, the second arc is split
            // at its second tessellation point. If the first piece is at least ShortCurveTolerance
            // long, it becomes a straight line followed by the remaining arc. For example, halves
            // H1, H2 become H1, line, H2'. prevCurve stores the unsplit curve.
            for (int i = 0; i < temp.Count; i++)
            {
                if (prevCurve != null && prevCurve is Arc && temp[i] is Arc arcToConnect)
                {
                    var dataArcArray = temp[i].Tessellate().Take(2).ToList();
                    var splitted = temp[i].Split(dataArcArray.Last());
                    var c2 = splitted.Count.Equals(2);
                    if (c2)
                    {
                        var tenthOverlap = splitted.First().GetEndPoint(0)
                            .DistanceTo(splitted.First().GetEndPoint(1)) >= GeometrySettings.ShortCurveTolerance;
                        if (tenthOverlap)
                        {
                            newListHC.Add(
                                Line.CreateBound(splitted.First().GetEndPoint(0),
                                    splitted.First().GetEndPoint(1)));
                            newListHC.Add(splitted.Last());
                        }
                        else
                        {
                            newListHC.Add(temp[i]);
                        }
                    }
                    else
                    {
                        newListHC.Add(temp[i]);
                    }
                }
                else
                {
                    newListHC.Add(temp[i]);
                }
                prevCurve = temp[i];
            }

            try
            {
                // A trailing arc is trimmed at the parameter of its second-to-last tessellation
                // point, and a line over the last tessellation segment is appended. This happens
                // only when that segment is at least ShortCurveTolerance long.
                if (newListHC.Last() is not Line)
                {
                    var tessArc = newListHC.Last().Tessellate().ToList();
                    var lastItems = tessArc.GetLastItems(2);
                    var c1 = lastItems.First().DistanceTo(lastItems.Last()) >= GeometrySettings.ShortCurveTolerance;
                    if (c1)
                    {
                        var arcAdjusted = newListHC.Last().Clone();
                        var helperDouble = arcAdjusted.Project(lastItems.First()).Parameter;
                        arcAdjusted.MakeBound(arcAdjusted.GetEndParameter(0), helperDouble);
                        newListHC.Remove(newListHC.Last());
                        newListHC.Add(arcAdjusted);
                        var lineConnect = Line.CreateBound(lastItems.First(), lastItems.Last());
                        newListHC.Add(lineConnect);
                    }
                }
            }
            catch
            {
            }

            // The alignment's horizontal curves are replaced by the rebuilt list, even if the trim
            // above failed.
            a.HorizontalCurves = newListHC;
        }
    }
}
