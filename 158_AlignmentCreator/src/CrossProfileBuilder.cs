/*
 * Computes the elevation and cross profile for a cross section at the start or end of an
 * alignment. BuildCrossProfile is the entry point: it finds where a closed contour of carriageway
 * geometry crosses the tessellated trajectory near the section point, and reads the contour's
 * height on a vertical line through that crossing. If that height differs from the alignment
 * elevation at the section's station by more than aMinZ, it asks the user through a task dialog.
 * The remaining methods split contours by planes, pick points on a contour's outer side, and
 * extrude an end profile into a solid.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using Autodesk.Revit.DB.IFC;
using System.Runtime.Remoting.Lifetime;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Geometry.Curves;
using Point = System.Windows.Point;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;

/// <summary>
/// Вычисление высоты для позиций в сечениях дорог
/// </summary>
internal sealed partial class CrossProfileBuilder
{
    /// <summary>
    /// Document, alignment and cross section are fixed by the constructor and read by every build
    /// step.
    /// </summary>
    private Document aDoc;
    private EnvAlignment aAlignment;
    private AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection aCrossSection;

    /// <summary>
    /// Read by the edge-id predicates below, so it must be assigned before any of them runs.
    /// </summary>
    internal Edge ReferenceEdge;
    internal Element SourceElement;

    /// <summary>
    /// Identity by default, so TransformCurve returns an unmoved copy until another transform is
    /// assigned.
    /// </summary>
    private Transform aTransform = Transform.Identity;
    private double aHorizontalTolerance = 0.001;
    private double? aNewElevation = null;
    /// <summary>
    /// Largest elevation difference, in model units, that BuildCrossProfile accepts without showing
    /// the confirmation dialog.
    /// </summary>
    private double aMinZ = 3;
    private double aMaxZ = 100;
    /// <summary>
    /// Holds the user's last dialog choice and keeps NoQuestion when no dialog has been shown.
    /// </summary>
    private AcceptChange aLast = AcceptChange.NoQuestion;

    public CrossProfileBuilder(Document doc, EnvAlignment al, AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection cs)
    {
        aDoc = doc;
        aAlignment = al;
        aCrossSection = cs;
    }

    /// <summary>
    /// Returns Failed on any unmet check or exception; on Success, newCrossProfile is non-null.
    /// </summary>
    public OperationResuilt BuildCrossProfile(out CrossProfile newCrossProfile)
    {
        newCrossProfile = null;
        try
        {
            // A profile is only built when the alignment has at least one cross section and a
            // target section is given.
            if (aAlignment?.CrossSections is null || !CollectionUtilities.AnyItems(aAlignment.CrossSections) || aCrossSection is null)
                return OperationResuilt.Failed;

            // Sorting by normalized parameter makes the first and last items the two end sections,
            // so any section in between is rejected.
            var crosses = aAlignment.CrossSections.OrderBy(a => a.NormalizedParameter).ToList();
            if (!aCrossSection.NormalizedParameter.Equals(crosses.First().NormalizedParameter) &&
                !aCrossSection.NormalizedParameter.Equals(crosses.Last().NormalizedParameter))
                return OperationResuilt.Failed;

            var targetPoint = aAlignment.Structure.GetPointByNormalizatedParameter(aCrossSection.NormalizedParameter, out TrajectoryCurve targetCurve);
            if (targetPoint is null)
                return OperationResuilt.Failed;

            var targetStation = aAlignment.Structure.GetStationByNormalizatedParameter(aCrossSection.NormalizedParameter);
            // Parameter 0 selects the first trajectory curve; any other accepted value is the end
            // section and selects the last curve.
            var curve = aCrossSection.NormalizedParameter.Equals(0) is true ? aAlignment.Structure.TrajectoryCurves.First() : aAlignment.Structure.TrajectoryCurves.Last();
            
            // геометрия машин проезда
            var curveLoops = ApplyChanges(targetPoint);
            if (curveLoops?.Any() is not true)
                return OperationResuilt.Failed;

            // Points closer than the short-curve tolerance are merged, and fewer than two leave no
            // segment to intersect.
            var points = curve.Curve.Tessellate().DistinctByDistance(GeometrySettings.ShortCurveTolerance);
            if (points.Count < 2)
                return OperationResuilt.Failed;

            // создание линий для вычисления пересечения с трассой
            var lines = Enumerable.Range(0, points.Count - 1)
                .Select(i => Line.CreateBound(points[i], points[i + 1])).ToList();
            if (lines.Any() is not true)
                return OperationResuilt.Failed;
            
            try // слегка выходим за грани линий
            {
                // Each end segment is stretched by 1% of its own length, so a contour edge that
                // touches the trajectory exactly at its end still registers. For example, a
                // 10-unit first segment starts 0.1 earlier. A single segment gets both extensions,
                // and a failure leaves the segments unchanged.
                var tBase = 0.01;
                var tBaseFirstLine = Line.CreateBound(lines.First().GetEndPoint(0) + lines.First().Direction.Negate() * lines.First().Length * tBase, lines.First().GetEndPoint(1));
                lines.RemoveAt(0);
                lines.Insert(0, tBaseFirstLine);

                var tBaseSecondLine = Line.CreateBound(lines.Last().GetEndPoint(0), lines.Last().GetEndPoint(1) + lines.Last().Direction * lines.Last().Length * tBase);
                lines.RemoveAt(lines.Count - 1);
                lines.Add(tBaseSecondLine);
            }
            catch (Exception) { }

            // Each contour curve is tested as the straight segment between its endpoints, in plan,
            // so hits are stored with Z = 0.
            var intersections = new ConcurrentBag<XYZ>();
            foreach (var curveLoop in curveLoops)
            {
                var cl = new LineSegment(curveLoop.GetEndPoint(0).ToPoint(), curveLoop.GetEndPoint(1).ToPoint());
                foreach (var line in lines)
                {
                    var tTemp = new LineSegment(line.GetEndPoint(0).ToPoint(), line.GetEndPoint(1).ToPoint());
                    if (tTemp.TryIntersect(cl, out Point intersection, true))
                        intersections.Add(new XYZ(intersection.X, intersection.Y, 0));
                }
            }

            if (intersections.Any() is not true)
                return OperationResuilt.Failed;

            // When several contour edges cross the trajectory, the crossing nearest the section
            // point is used.
            var firstIntersections = intersections.OrderBy(p => p.DistanceTo(targetPoint)).FirstOrDefault();
            if (firstIntersections is null)
                return OperationResuilt.Failed;

            var stationPoint = aAlignment?.Structure?.GetPointByStation(targetStation, out TrajectoryCurve _, out double _);
            if (stationPoint is null)
                return OperationResuilt.Failed;

            // The crossing must lie within 1% of the trajectory length of the station point in
            // plan. For example, with a 500-unit trajectory, a crossing 6 units away fails.
            var distBase = aAlignment.Structure.TrajectoryLength * 0.01;
            var dist = firstIntersections.Flat(0).DistanceTo(stationPoint.Flat(0));
            if (dist > distBase) // не до конца
                return OperationResuilt.Failed;

            // Height of the contour straight above or below the chosen crossing.
            aNewElevation = ApplyChanges(curveLoops, firstIntersections);

            // высота поверхности в конкретной станции трассы
            var targetStationElevation = aAlignment?.Structure?.GetElevationByStation(targetStation);
            // A missing station elevation counts as 0 here.
            var disp = targetStationElevation.GetValueOrDefault() - aNewElevation.Value;
            // For example, a station elevation of 105 and a contour height of 101 give 4, which
            // exceeds 3 and raises the dialog.
            if (Math.Abs(disp) > aMinZ)
            {
                // The main window is disabled while the modal dialog is open and enabled again
                // once an answer is recorded.
                UIControlHandler.Window?.Disable();
                var taskDialog = new TaskDialog(Localizer.GetLocalizedText("$m102794288"))
                { TitleAutoPrefix = false, AllowCancellation = false, MainInstruction = Localizer.GetLocalizedText("$m102794040") };

                taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, Localizer.GetLocalizedText("$m102796513"));
                taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, Localizer.GetLocalizedText("$m102796501"));
                taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink3, Localizer.GetLocalizedText("$m102796445"));

                // The first command link maps to Accept, the second to Cancel, and any other
                // result to NoQuestion.
                var angswer = taskDialog.Show();
                if (angswer.Equals(TaskDialogResult.CommandLink1))
                    aLast = AcceptChange.Accept;
                else if (angswer.Equals(TaskDialogResult.CommandLink2))
                    aLast = AcceptChange.Cancel;
                else
                    aLast = AcceptChange.NoQuestion;
                UIControlHandler.Window?.Enable();
            }

            // The profile itself comes from the whole contour, the section width and the station.
            newCrossProfile = ApplyChanges(curveLoops, aCrossSection.Profile.Width, targetStation);

            return newCrossProfile is null ? OperationResuilt.Failed : OperationResuilt.Success;
        }
        catch (Exception)
        {
            return OperationResuilt.Failed;
        }
    }

    /// <summary>
    /// Builds an unbound vertical line through the crossing and returns the Z of the first
    /// intersection with the first contour curve it meets. Returns 0 when no curve is met, so 0
    /// cannot be told apart from a real height of 0.
    /// </summary>
    private double ApplyChanges(CurveLoop curveLoop, XYZ intersection)
    {
        var h = 0d;
        foreach (var curve in curveLoop)
        {
            var line = Line.CreateUnbound(GeneralExtensions.Flat(intersection, GeometrySettings.ExtremeMinElevation), XYZ.BasisZ);
            var oredResult = CurveIntersectionExtensions.Intersect(line, curve, out IntersectionResultArray array);
            if (!oredResult.Equals(SetComparisonResult.Disjoint))
            {
                h = array[0].XYZPoint.Z;
                break;
            }
        }
        return h;
    }

    /// <summary>
    /// Makes closed loops clockwise about +Z by flipping counterclockwise ones; open loops are left
    /// as they are, and if the orientation test throws, the loop stays unchanged.
    /// </summary>
    private void CheckOrientation(CurveLoop curveLoop)
    {
        if (curveLoop.IsOpen() is not true)
        {
            try
            {
                var isCounterClockWise = curveLoop.IsCounterclockwise(XYZ.BasisZ);
                if (isCounterClockWise)
                    curveLoop.Flip();
            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// Splits the loop at the planes given by each point and direction pair. The result keeps only
    /// straight lines between the split points, so arcs become chords. For example, a four-edge
    /// closed loop cut by one plane across two edges yields six points and six lines.
    /// </summary>
    private CurveLoop ApplyChanges(CurveLoop curveLoop, List<(XYZ, XYZ)> basesLines)
    {
        var intersections = new List<XYZ>();
        foreach (var curve in curveLoop)
        {
            // Each curve's points are its start, the plane hits and its end, sorted by distance
            // from the start, so the combined list stays in loop order.
            var points = new List<XYZ>() { curve.GetEndPoint(0) };

            foreach (var (startPoint, direction) in basesLines)
            {
                var intersection = GeometryHelpers.SegmentPlaneIntersection(curve.GetEndPoint(0), curve.GetEndPoint(1), direction, startPoint);
                if (intersection != null)
                    points.Add(intersection);
            }

            points.Add(curve.GetEndPoint(1));

            points = points.OrderBy(p => p.DistanceTo(curve.GetEndPoint(0))).ToList();

            intersections.AddRange(points);
        }

        // Merging near-duplicate points also removes the shared endpoint that adjacent curves both
        // contribute.
        intersections = intersections.DistinctByDistance(GeometrySettings.ShortCurveTolerance);

        var edges = new List<Curve>();
        if (intersections.Count >= 2)
        {
            // Closed loops wrap from the last point back to the first; lines shorter than the
            // document's short-curve tolerance, or that fail to build, are skipped.
            if (curveLoop.IsOpen() is not true)
            {
                for (int i = 0; i < intersections.Count; i++)
                {
                    var j = (i + 1) % intersections.Count;
                    if (intersections[i].DistanceTo(intersections[j]) >= aDoc.Application.ShortCurveTolerance)
                    {
                        try { edges.Add(Line.CreateBound(intersections[i], intersections[j])); }
                        catch { }
                    }
                }
            }
            else
            {
                edges = Enumerable.Range(0, intersections.Count - 1)
                    .Select(i => (Curve)Line.CreateBound(intersections[i], intersections[i + 1])).ToList();
            }
        }

        // If no edges were built or CurveLoop.Create rejects them, the input loop is returned
        // unchanged.
        if (edges.Any())
        {
            try { curveLoop = CurveLoop.Create(edges); }
            catch { }
        }
        return curveLoop;
    }

    /// <summary>
    /// Returns contour points, with their original Z, that face away from origin, ordered along
    /// origin. Fewer than two distinct points give an empty list, and exactly two are returned as
    /// they are.
    /// </summary>
    private List<XYZ> GetElevations(CurveLoop curveLoop, XYZ origin)
    {
        var intersections = new List<XYZ>();
        var ips = curveLoop.SelectMany(x => x.Tessellate()).DistinctByDistance(GeometrySettings.ShortCurveTolerance);
        if (ips.Count() < 2) return intersections;
        if (ips.Count().Equals(2))
            intersections = ips.ToList();
        else
        {
            // The contour is rebuilt in plan at Z = 0, as an open chain or closed by a wrap-around
            // edge, and any failure to form a loop returns an empty list.
            var points = ips.Select(ip => ip.Flat(0d)).DistinctByDistance(GeometrySettings.ShortCurveTolerance);
            if (points.Count() < 2)
                return intersections;

            var edges = new List<Curve>(); // контур
            if (curveLoop.IsOpen())
                edges = Enumerable.Range(0, points.Count() - 1)
                    .Select(i => (Curve)Line.CreateBound(points[i], points[i + 1])).ToList();
            else
            {
                for (int i = 0; i < points.Count; i++)
                {
                    var j = i.Equals(points.Count - 1) ? 0 : i + 1;
                    edges.Add(Line.CreateBound(points[i], points[j]));
                }
            }
            CurveLoop loop = null;
            try { loop = CurveLoop.Create(edges); }
            catch { }
            if (loop is null)
                return intersections;
            // The test rays are longer than the contour's width, so a ray that starts on one side
            // can reach past the far side.
            var maxWidth = loop.GetMaxWidth(true) + GeometrySettings.GeometryOffset;

            // линии от точек 
            var lines = new Dictionary<XYZ, Line>();
            foreach (var ip in ips)
            {
                // Each ray starts a small offset along -origin, so it does not hit the contour at
                // its own point, and runs maxWidth further in that direction.
                var newb = ip.Flat(0d) + origin.Negate() * GeometrySettings.GeometryOffset;
                var en = Line.CreateBound(newb, newb + origin.Negate() * maxWidth);
                lines.Add(ip, en);
            }

            foreach (var line in lines)
            {
                var isIntersect = false;
                foreach (var ol in loop)
                {
                    var oredResult = CurveIntersectionExtensions.Intersect(line.Value, ol, out IntersectionResultArray array);
                    if (!oredResult.Equals(SetComparisonResult.Disjoint))
                    {
                        isIntersect = true;
                        break;
                    }
                }
                // A point is kept only if its ray crosses no contour edge, meaning nothing of the
                // contour lies beyond it in the -origin direction.
                if (!isIntersect)
                    intersections.Add(line.Key);
            }
        }

        intersections = intersections.DistinctByDistance(GeometrySettings.ShortCurveTolerance);
        // Distance to a line through the first point and perpendicular to origin in plan measures
        // each point's offset along origin, which sets the returned order.
        var firstPoint = Line.CreateUnbound(intersections.First().Flat(0), origin.Flat(0).CrossProduct(XYZ.BasisZ));
        intersections = intersections.OrderBy(firstPoint.Distance).ToList();

        return intersections;
    }

    /// <summary>
    /// Returns null on fewer than two distinct plan points or on any exception.
    /// </summary>
    public Solid CreateProfileSolid(CurveLoop curveLoop, double normalizeParameter)
    {
        try
        {
            // The parameter is clamped to the [0, 1] range before any trajectory lookup.
            if (normalizeParameter < 0) normalizeParameter = 0;
            else if (normalizeParameter > 1) normalizeParameter = 1;

            var direction = aAlignment.Structure.GetDirectionAtNormalizedParameter(normalizeParameter).Flat(0);
            // At the start, the trajectory direction is negated, so the two end sections use
            // opposite senses.
            if (normalizeParameter.Equals(0)) // тут наоборот
                direction = direction.Negate();
            var origin = aAlignment.Structure.GetPointByNormalizatedParameter(normalizeParameter, out TrajectoryCurve _);

            var points = curveLoop.SelectMany(curve => curve.Tessellate()).ToList();

            // The vertical range is widened by GeometryOffset on both sides. For example, Z from
            // 10 to 12 with an offset of 0.5 gives 9.5 to 12.5 and a height of 3.
            var minZ = points.Min(p => p.Z) - GeometrySettings.GeometryOffset;

            var maxZ = points.Max(p => p.Z) + GeometrySettings.GeometryOffset;

            var height = Math.Abs(maxZ - minZ);

            // The profile becomes an open plan polyline placed at minZ, in the order its points
            // were tessellated.
            points = points.Select(p => p.Flat(0)).DistinctByDistance(GeometrySettings.ShortCurveTolerance);
            if (points.Count() < 2)
                return null;

            var newCurveLoop = CurveLoop.Create(Enumerable.Range(0, points.Count() - 1)
                .Select(i => (Curve)Line.CreateBound(points.ElementAt(i), points.ElementAt(i + 1)))
                .ToList()).TranslateToZ(minZ);

            // контур на уровне
            var newCurvesPoints = newCurveLoop.SelectMany(x => x.Tessellate()).ToList();

            var distance = double.MinValue;
            foreach (var item in newCurvesPoints)
            {
                // Each polyline point is projected along the direction onto the plane through
                // origin with that direction as its normal, and the largest gap becomes the
                // extrusion depth.
                var intersection = GeometryHelpers.LinePlaneIntersection(item, direction.Negate(), direction, origin);
                if (intersection is null)
                    continue;

                var dist = intersection.DistanceTo(item);
                if (dist > distance)
                    distance = dist;
            }

            // If no point projects, the loop's maximum width is used, and the depth is never
            // allowed below 1.
            if (distance.Equals(double.MinValue))
                distance = curveLoop.GetMaxWidth(true);

            if (distance < 1)
                distance = 1;
 
            // Two sides run from the polyline ends along the direction, and a third joins their
            // far ends; the second side is reversed so the edges chain head to tail into a closed
            // loop.
            var newLine1 = Line.CreateBound(newCurveLoop.Last().GetEndPoint(1), newCurveLoop.Last().GetEndPoint(1) + direction * distance);
            var newLine2 = ((Curve)Line.CreateBound(newCurveLoop.First().GetEndPoint(0), newCurveLoop.First().GetEndPoint(0) + direction * distance)).CreateReversed();

            var newLine3 = Line.CreateBound(newLine1.GetEndPoint(1), newLine2.GetEndPoint(0));

            var edges = new List<Curve>();
            edges.AddRange(newCurveLoop);
            edges.Add(newLine1);
            edges.Add(newLine3);
            edges.Add(newLine2);

            // The closed outline is extruded upward along +Z from minZ by the full height.
            var loop = CurveLoop.Create(edges).TranslateToZ(minZ);
            var newSolid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>() { loop }, XYZ.BasisZ, height);
            return newSolid;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// True when any edge of the solid has the same Id as ReferenceEdge.
    /// </summary>
    private bool ContainTargetEdge(Solid solid)
    {
        return solid.Edges.Cast<Edge>().Any(EdgeIdsEqual);
    }
    private bool EdgeIdsEqual(Edge item)
    {
        return item.Id.Equals(ReferenceEdge.Id);
    }
    private bool EdgeIdsEqual2(Edge item)
    {
        return item.Id.Equals(ReferenceEdge.Id);
    }
    /// <summary>
    /// Returns a copy of the curve moved by aTransform.
    /// </summary>
    private Curve TransformCurve(Curve cur)
    {
        return cur.CreateTransformed(aTransform);
    }

    private bool ContainTargetEdge2(Solid solid)
    {
        return solid.Edges.Cast<Edge>().Any(EdgeIdsEqual3);
    }

    private bool EdgeIdsEqual3(Edge item)
    {
        return item.Id.Equals(ReferenceEdge.Id);
    }

    private bool EdgeIdsEqual4(Edge item)
    {
        return item.Id.Equals(ReferenceEdge.Id);
    }
}
