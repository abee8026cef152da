/*
 * Lets a user draw a horizontal alignment in the active Revit view by picking points, and shows a
 * live rubber-band preview while the mouse moves. Start opens a transaction group, takes the
 * view's sketch plane as the work plane, installs the mouse hook and calls PickNextPoint
 * repeatedly until a pick fails while SwitchTools is false. Each picked point is appended to the
 * drawing mode's shared EnvAlignment, turned into a controlled curve by the current tool, and
 * HorizontalCurves is then rebuilt as a joined chain. Mouse moves reach MouseMoveTick, which
 * projects the cursor onto the work plane, builds preview curves and has RefreshPreview write them
 * and the alignment into two DirectShape elements.
 */
using PointCloudAnalyzer.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Common.Data.Entities;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.DrawingMode.Management;
using AlignmentCreator.Common.States.DrawerStates;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;
using AlignmentCreator.Geometry.Curves;
using AlignmentCreator.ViewsProcessing;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace AlignmentCreator.Common.Modes.DrawingMode.Data.InternalAlignmentDrawer
{
    public class AlignmentDrawer
    {
        /// <summary>
        /// Reset on construction and before every pick; if it is true when a pick throws,
        /// PickNextPoint returns without finishing, so Start's loop simply asks for another point.
        /// </summary>
        public static bool SwitchTools;
        /// <summary>
        /// Static, so every drawer shares one radius; it is written only through ArcRadius, and a
        /// value of zero makes the Lines tool preview plain straight segments.
        /// </summary>
        private static double arcRadius;
        /// <summary>
        /// Set in Start; MouseMoveTick uses its origin Z as the elevation of every cursor point, so
        /// Start must run before mouse ticks arrive with control points present.
        /// </summary>
        private Plane workPlane;
        private Document document;
        private UIDocument uiDocument;
        private DrawOptions options;
        private MouseHook mouseHook;
        private AlignmentCreator.Common.Modes.DrawingMode.Management.DrawingMode mode;
        /// <summary>
        /// Holds the committed HorizontalCurves; previewShape holds the rubber-band curves.
        /// RefreshPreview recreates either one when it is missing or no longer valid.
        /// </summary>
        private DirectShape alignmentShape;
        private DirectShape previewShape;
        /// <summary>
        /// Guard of the loop in Start; PickNextPoint sets it to true only when picking throws and
        /// SwitchTools is false.
        /// </summary>
        private bool isFinished = false;
        private List<Curve> previewCurves = new List<Curve>();
        /// <summary>
        /// The hook is created and given its handler here but is installed only in Start. With no
        /// options, the Lines tool is used with view projection and centering turned on.
        /// </summary>
        public AlignmentDrawer(Document doc, AlignmentCreator.Common.Modes.DrawingMode.Management.DrawingMode drawingMode, DrawOptions drawOptions = null)
        {
            SwitchTools = false;
            if (drawOptions == null)
            {
                drawOptions = new DrawOptions
                {
                    DrawingTool = ToolCurveType.Lines,
                    ProjectCurvesByView = true,
                    ViewCentering = true
                };
            }
            document = doc;
            uiDocument = new UIDocument(doc);
            options = drawOptions;
            mode = drawingMode;
            mouseHook = new MouseHook();
            // MouseMoveTick is handed to the hook with the cursor position, so mouse movement
            // drives the live preview.
            mouseHook.AddMouseMoveHandler((sender, e) => { MouseMoveTick(System.Windows.Forms.Cursor.Position); return System.Threading.Tasks.Task.CompletedTask; });
        }

        public static double ArcRadius
        {
            get => arcRadius;
            // Stores the magnitude, so setting -5 stores 5.
            set => arcRadius = Math.Abs(value);
        }

        public void SetOptions(DrawOptions drawerOptions)
        {
            options = drawerOptions;
        }

        public DrawOptions GetOptions() => options;

        /// <summary>
        /// Blocks until drawing ends. The group is started first so that the preview and alignment
        /// transactions RefreshPreview commits during the loop end up inside it and are merged by
        /// Assimilate.
        /// </summary>
        public void Start()
        {
            isFinished = false;
            using TransactionGroup group = new TransactionGroup(document);
            group.Start(StringTable.bff(-1649591879));
            workPlane = GeometryHelpers3.EnsureSketchPlane(uiDocument.ActiveGraphicalView);
            mouseHook?.InstallHook();
            // Each pass waits for one pick; only a failed pick without a tool switch ends the
            // loop.
            while (!isFinished)
            {
                PickNextPoint();
            }
            mouseHook?.UninstallHook();
            // The view is captured before Assimilate and reapplied after it, so the view shown at
            // the end of drawing is put back once the group is merged.
            ViewNavigator viewNavigator = new ViewNavigator();
            viewNavigator.Save(uiDocument);
            group.Assimilate();
            viewNavigator.Restore();
        }

        public void Stop()
        {
            isFinished = false;
            mouseHook?.UninstallHook();
        }

        /// <summary>
        /// Picks one point and extends the alignment with it. Revit's PickPoint throws when the
        /// user cancels, and the catch treats any exception as the end of drawing unless a tool
        /// switch was requested.
        /// </summary>
        private void PickNextPoint()
        {
            SwitchTools = false;
            try
            {
                // Makes a graphical view current before picking.
                uiDocument?.SetGraphicalView();
                XYZ point = uiDocument.Selection.PickPoint(GeometryHelpers.DefaultSnapTypes(), LocalizationHelper.bfz(StringTable.bff(-1649591913)));
                // The point is added before the curve is built, so the factory sees it as the
                // newest control point; HorizontalCurves is then rebuilt from the updated curve
                // list.
                mode.EnvAlignment.DrawingControlPoints.Add(new DrawingPoint(point));
                ControlledCurve c = AddControlledCurve(mode.EnvAlignment);
                UpdateHorizontalCurves(mode.EnvAlignment);
                // A snapshot is stored only when a curve was actually created, together with that
                // curve's type.
                if (c != null)
                {
                    DrawerStatesManager.Add(new DrawerState(mode.EnvAlignment.Clone(), c.CurveType));
                }
            }
            catch
            {
                if (SwitchTools)
                {
                    return;
                }
                // Clearing the preview list and refreshing empties the preview shape, so no
                // rubber-band line remains after drawing stops.
                isFinished = true;
                previewCurves = new List<Curve>();
                RefreshPreview();
            }
        }

        /// <summary>
        /// The current tool picks the factory: Lines builds a fixed-radius curve from ArcRadius,
        /// TangentArcs a tangent curve. Any other tool value leaves the result null, and nothing is
        /// added.
        /// </summary>
        private ControlledCurve AddControlledCurve(EnvAlignment a)
        {
            ControlledCurve controlledCurve = null;
            switch (options.DrawingTool)
            {
                case ToolCurveType.Lines:
                    controlledCurve = AlignmentCurveFactory.CreateFixedRadiusCurve(ArcRadius, a);
                    break;
                case ToolCurveType.TangentArcs:
                    controlledCurve = AlignmentCurveFactory.CreateTangentCurve(a);
                    break;
            }
            if (controlledCurve != null)
            {
                // When the list ends in a Line and the new curve is a fixed-radius arc, the
                // trailing line is dropped, so the arc replaces it rather than following it.
                if (a.ControlledCurves?.LastOrDefault()?.CurveType.Equals(CurveType.Line) == true
                    && controlledCurve?.CurveType.Equals(CurveType.ArcWithFixedRadius) == true)
                {
                    a.ControlledCurves.RemoveAt(a.ControlledCurves.Count - 1);
                }
                a.ControlledCurves.Add(controlledCurve);
            }
            return controlledCurve;
        }

        /// <summary>
        /// Rebuilds HorizontalCurves as one chain: each controlled curve, a connector to the next
        /// curve where there is a gap, a lead-in from the first drawing point and a tail to the
        /// last. Gaps shorter than ShortCurveTolerance get no connector.
        /// </summary>
        private void UpdateHorizontalCurves(EnvAlignment a)
        {
            // With no points or no curves the chain is cleared, so First and Last below are never
            // called on empty lists.
            if (!a.DrawingControlPoints.Any() || !a.ControlledCurves.Any())
            {
                a.HorizontalCurves = new List<Curve>();
                return;
            }
            List<Curve> curveList = new List<Curve>();
            for (int index = 0; index < a.ControlledCurves.Count; ++index)
            {
                curveList.Add(a.ControlledCurves[index].Curve);
                // The last curve has no successor, so no connector follows it.
                if (index.Equals(a.ControlledCurves.Count - 1))
                {
                    break;
                }
                bool flag;
                // Two consecutive fixed-radius arcs that share a control point (same Guid) are
                // bridged through that point rather than joined directly.
                if (a.ControlledCurves[index].CurveType.Equals(CurveType.ArcWithFixedRadius) 
                    && a.ControlledCurves[index + 1].CurveType.Equals(CurveType.ArcWithFixedRadius))
                {
                    flag = a.ControlledCurves[index].ControlPoints.Last().Guid
                        .Equals(a.ControlledCurves[index + 1].ControlPoints.First().Guid);
                }
                else
                {
                    flag = false;
                }
                // For example, an arc ending at (10,0) and the next starting at (14,3), sharing a
                // control point at (12,0), give the lines (10,0)-(12,0) and (12,0)-(14,3); either
                // line is left out if it is shorter than the tolerance.
                if (flag)
                {
                    if (a.ControlledCurves[index].Curve.GetEndPoint(1)
                            .DistanceTo(a.ControlledCurves[index].ControlPoints.Last().Position) 
                        >= GeometrySettings.ShortCurveTolerance)
                    {
                        curveList.Add(Line.CreateBound(a.ControlledCurves[index].Curve.GetEndPoint(1),
                            a.ControlledCurves[index].ControlPoints.Last().Position));
                    }
                    if (a.ControlledCurves[index + 1].ControlPoints.First().Position
                            .DistanceTo(a.ControlledCurves[index + 1].Curve.GetEndPoint(0)) 
                        >= GeometrySettings.ShortCurveTolerance)
                    {
                        curveList.Add(Line.CreateBound(a.ControlledCurves[index + 1].ControlPoints.First().Position,
                            a.ControlledCurves[index + 1].Curve.GetEndPoint(0)));
                    }
                }
                else if (a.ControlledCurves[index].Curve.GetEndPoint(1)
                             .DistanceTo(a.ControlledCurves[index + 1].Curve.GetEndPoint(0)) 
                         >= GeometrySettings.ShortCurveTolerance)
                {
                    curveList.Add(Line.CreateBound(a.ControlledCurves[index].Curve.GetEndPoint(1),
                        a.ControlledCurves[index + 1].Curve.GetEndPoint(0)));
                }
            }
            // The chain starts where the first curve starts; if the first picked point lies
            // farther away than the tolerance, a lead-in line is put in front.
            if (a.DrawingControlPoints.First().Position.DistanceTo(curveList.First().GetEndPoint(0))
                >= GeometrySettings.ShortCurveTolerance)
            {
                curveList.Insert(0, Line.CreateBound(a.DrawingControlPoints.First().Position,
                    curveList.First().GetEndPoint(0)));
            }
            // Likewise, a tail line reaches the last picked point when the chain ends short of it.
            if (a.DrawingControlPoints.Last().Position.DistanceTo(curveList.Last().GetEndPoint(1))
                >= GeometrySettings.ShortCurveTolerance)
            {
                curveList.Add(Line.CreateBound(curveList.Last().GetEndPoint(1),
                    a.DrawingControlPoints.Last().Position));
            }
            a.HorizontalCurves = curveList;
        }

        /// <summary>
        /// Builds rubber-band geometry from the alignment's end to the cursor position for the
        /// current tool. Any exception thrown while building is swallowed, and whatever curves were
        /// collected up to that point are returned.
        /// </summary>
        public List<Curve> CreatePreviewCurves(XYZ currentPosition)
        {
            if (!mode.EnvAlignment.DrawingControlPoints.Any())
            {
                return new List<Curve>();
            }
            List<Curve> items = new List<Curve>();
            try
            {
                List<XYZ> points = new List<XYZ>();
                switch (options.DrawingTool)
                {
                    case ToolCurveType.Lines:
                        // A radius of zero means no arc fitting: just a line from the last picked
                        // point to the cursor.
                        if (ArcRadius.Equals(0.0))
                        {
                            points = new List<XYZ>
                            {
                                mode.EnvAlignment.DrawingControlPoints.Last().Position,
                                currentPosition
                            };
                            Line straightLine = CurveCreation.CreateStraightLine(points);
                            if (straightLine != null)
                            {
                                items.Add(straightLine);
                            }
                        }
                        else
                        {
                            if (ArcRadius <= 0.0)
                            {
                                break;
                            }
                            // After a tangent arc only the last point is used, so the preview
                            // becomes a straight line; otherwise the last two points plus the
                            // cursor can define a corner to round with an arc.
                            if (mode.EnvAlignment.ControlledCurves.LastOrDefault()
                                    ?.CurveType.Equals(CurveType.TangentArc) == true)
                            {
                                points = mode.EnvAlignment.DrawingControlPoints
                                    .GetLastItems(1).Select(x => x.Position)
                                    .ToList();
                            }
                            else
                            {
                                points = mode.EnvAlignment.DrawingControlPoints
                                    .GetLastItems(2).Select(x => x.Position)
                                    .ToList();
                            }
                            points.Add(currentPosition);
                            // A count of two means only one earlier point was taken, so a plain
                            // line is shown.
                            if (points.Count.Equals(2))
                            {
                                Line line = CurveCreation.CreateStraightLine(points);
                                if (line != null)
                                {
                                    items.Add(line);
                                }
                            }
                            else
                            {
                                // The first of the three points is replaced by where the previous
                                // curve's path continues from: the last of its
                                // PointsGuideLinesAsPartOfPath, or else its curve's start point.
                                // The arc is then fitted from that point through the corner to the
                                // cursor.
                                XYZ xyz = mode.EnvAlignment.ControlledCurves.LastOrDefault()
                                              ?.PointsGuideLinesAsPartOfPath.LastOrDefault()
                                          ?? mode.EnvAlignment.ControlledCurves.LastOrDefault()
                                              ?.Curve.GetEndPoint(0);
                                if (xyz != (XYZ)null && points.Any())
                                {
                                    points.RemoveAt(0);
                                    points.Insert(0, xyz);
                                }
                                List<Line> arc;
                                List<XYZ> beginAndEndPoints;
                                List<Line> pathGuideLines;
                                Arc arcWithFixedRadius 
                                    = CurveCreation.CreateArcWithFixedRadius(points, ArcRadius, out arc, out beginAndEndPoints
                                        , out pathGuideLines);
                                // The preview shows the arc together with its helper lines and
                                // path guide lines.
                                if (arcWithFixedRadius != null)
                                {
                                    items.Add(arcWithFixedRadius);
                                    items.AddRange(arc);
                                    items.AddRange(pathGuideLines);
                                }
                                else
                                {
                                    // If no arc could be fitted, a line from the corner to the
                                    // cursor (the last two points) is shown instead.
                                    Line line = CurveCreation.CreateStraightLine(points.GetLastItems(2));
                                    if (line != null)
                                    {
                                        items.Add(line);
                                    }
                                }
                            }
                        }
                        break;
                    case ToolCurveType.TangentArcs:
                        points = mode.EnvAlignment.DrawingControlPoints.GetLastItems(2).Select(x => x.Position)
                            .ToList();
                        points.Add(currentPosition);
                        if (points.Count.Equals(2))
                        {
                            Line straightLine = CurveCreation.CreateStraightLine(points);
                            if (straightLine != null)
                            {
                                items.Add(straightLine);
                            }
                        }
                        else if (points.Count.Equals(3))
                        {
                            // The end direction of the last curve is estimated from its last two
                            // divided points, and the tangent preview runs from the last picked
                            // point to the cursor while leaving in that direction. With no
                            // controlled curves, Last throws and the catch yields an empty
                            // preview.
                            IEnumerable<XYZ> dividedPoints = mode.EnvAlignment.ControlledCurves.Last().Curve
                                .GetLastDividedPoints(0.001, 2);
                            XYZ vector = dividedPoints.Last().Subtract(dividedPoints.First()).Normalize();
                            Curve previewTangent 
                                = CurveCreation.CreatePreviewTangent(new List<XYZ> { points[1], points[2] }, vector);
                            if (previewTangent != (Curve)null)
                            {
                                items.Add(previewTangent);
                            }
                        }
                        break;
                }
            }
            catch
            {
            }
            return items;
        }

        /// <summary>
        /// Called by the mouse hook on every move. It returns early when there is nothing to draw
        /// from, when no open view is the active one, or when the cursor cannot be mapped to a
        /// model point.
        /// </summary>
        public void MouseMoveTick(System.Drawing.Point cursorPoint)
        {
            if (!mode.EnvAlignment.DrawingControlPoints.Any())
            {
                return;
            }
            UIView uiView  =  uiDocument.GetOpenUIViews().FirstOrDefault(IsActiveView);
            if (uiView == null)
            {
                return;
            }
            // The screen point is converted to model coordinates at the work plane's elevation,
            // then flattened so that every preview point lies on that plane.
            XYZ currentPosition = PointCloudAnalyzer.Model.CoordinationUtils.TransformToRevitPoint(document, uiView, cursorPoint.ToPoint(), workPlane.Origin.Z);
            if (currentPosition == null)
            {
                return;
            }
            currentPosition = currentPosition.Flat(workPlane.Origin.Z);
            previewCurves = new List<Curve>();
            List<Curve> curveList = CreatePreviewCurves(currentPosition);
            if (curveList?.Any() == true)
            {
                previewCurves.AddRange(curveList);
            }
            RefreshPreview();
        }

        /// <summary>
        /// Writes the preview curves and the alignment's HorizontalCurves into their DirectShapes,
        /// inside a transaction of its own only when none is already open. Any failure is
        /// swallowed; a started but uncommitted transaction is rolled back when it is disposed.
        /// </summary>
        public void RefreshPreview()
        {
            // Null entries are dropped first so that the comparisons and SetShape below see only
            // real curves.
            previewCurves = previewCurves.Where(elt => elt != (Curve)null).ToList();
            try
            {
                using Transaction transaction = new Transaction(document);
                if (!document.IsModifiable)
                {
                    transaction.Start(StringTable.bff(-1649591924));
                }
                if (previewShape?.IsValidObject != true)
                {
                    // Shapes are created in the Generic Model category and marked as
                    // presentation-only.
                    previewShape = DirectShape.CreateElement(document, new ElementId(BuiltInCategory.OST_GenericModel));
                    previewShape?.SetPresentationType(true);
                }
                if (previewCurves.Any())
                {
                    List<Curve> list1 = previewShape?.get_Geometry(new Options())?.OfType<Curve>().ToList();
                    // SetShape runs only when the stored geometry differs from the new curves, so
                    // repeated ticks with the same result do not rewrite the element.
                    if (list1 == null || !previewCurves.Equivalent(list1.ToList()))
                    {
                        try
                        {
                            // The magenta wide line style is applied only while its element is
                            // still valid; otherwise the curves keep their default style.
                            if (AlignmentSetup.MagentaWideLineStyle.Item2?.IsValidObject == true)
                            {
                                previewCurves.ForEach(elt => elt.SetGraphicsStyleId(AlignmentSetup.MagentaWideLineStyle.Item2.Id));
                            }
                            previewShape?.SetShape(previewCurves.Select(elt => (GeometryObject)elt).ToList());
                        }
                        catch
                        {
                        }
                    }
                }
                else if (previewShape?.IsValidObject == true)
                {
                    previewShape?.SetShape(new List<GeometryObject>());
                }
                if (alignmentShape?.IsValidObject != true)
                {
                    alignmentShape = DirectShape.CreateElement(document, new ElementId(BuiltInCategory.OST_GenericModel));
                    alignmentShape?.SetPresentationType(true);
                }
                // The same compare-then-set steps as for the preview are applied to the committed
                // alignment curves.
                List<Curve> list2 = mode.EnvAlignment.HorizontalCurves.Where(x => x != (Curve)null).ToList();
                if (list2.Any())
                {
                    List<Curve> list3 = alignmentShape?.get_Geometry(new Options())?.OfType<Curve>().ToList();
                    if (list3 == null || !list2.Equivalent(list3.ToList()))
                    {
                        try
                        {
                            alignmentShape?.SetShape(list2.Select(elt => (GeometryObject)elt).ToList());
                        }
                        catch
                        {
                        }
                    }
                }
                else if (alignmentShape?.IsValidObject == true)
                {
                    alignmentShape?.SetShape(new List<GeometryObject>());
                }
                // Commits only what this method started, leaving an outer transaction to its own
                // owner.
                if (transaction.HasStarted())
                {
                    transaction.Commit();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Matches an open UI view to the document's active graphical view by element id.
        /// </summary>
        private bool IsActiveView(UIView a)
        {
            return a.ViewId.Equals(uiDocument.ActiveGraphicalView.Id);
        }
    }
}
