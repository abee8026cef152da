/*
 * Computes new elevations for toposolid points by passing them to an injected points aligner
 * together with the top faces of a reference surface. Each public method gathers candidate points
 * (top-face mesh vertices, border edge tessellation points, or crossings between flattened edge
 * curves of two surfaces), gets one nullable elevation per point, then filters by comparing each
 * point's Z with that elevation. Vertex sets are deduplicated by the R-tree comparer using the
 * document's short curve tolerance, which Initialise stores, so Initialise must run before
 * GetPointsToCheck. Edge crossings use an R-tree of curve rectangles so that only curve pairs with
 * overlapping rectangles are intersected. Elevation lists are index-aligned with their points, and
 * a null entry means no elevation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.PointsAlignerNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSolidsAlignerNS;

internal class TopoSolidsAligner : ITopoSolidsAligner
{
    private readonly IPointsAligner _pointsAligner;
    private readonly IRTreeXYZComparer _rTreeXyzComparer;
    private readonly IRectangleCreator _rectangleCreator;

    private Document _doc;
    /// <summary>
    /// Set by Initialise and used as the merge distance for deduplication; until Initialise runs it
    /// holds zero.
    /// </summary>
    private double _shortCurveTolerance;

    public TopoSolidsAligner(IPointsAligner pointsAligner, IRTreeXYZComparer rTreeXyzComparer,
        IRectangleCreator rectangleCreator)
    {
        _pointsAligner = pointsAligner;
        _rTreeXyzComparer = rTreeXyzComparer;
        _rectangleCreator = rectangleCreator;
    }

    /// <summary>
    /// Reads points from both toposolids, merges them into one distinct set, then returns only the
    /// points whose Z differs from the reference elevation beyond Constants.Tolerance, with Z
    /// replaced by that elevation.
    /// </summary>
    public IList<XYZ> Align(Toposolid reference, Toposolid source)
    {
        Initialise(reference);

        IList<XYZ> pointsToCheckSource = GetPointsToCheck(source);
        IList<Face> referenceFaces = GetReferenceFaces(reference);
        IList<XYZ> pointsToCheckReference = GetPointsToCheck(reference);
        // The combined list is deduplicated again because points from the two surfaces can
        // coincide within the short curve tolerance.
        IList<XYZ> distinctPoints = _rTreeXyzComparer.InitialiseAndDistinct(
            pointsToCheckSource.Concat(pointsToCheckReference).ToList(), _shortCurveTolerance);

        IList<double?> elevations = GetElevations(distinctPoints, referenceFaces);

        return GetPointsToPaste(distinctPoints, elevations);
    }

    public IList<XYZ> GetAllPoints(Toposolid reference, Toposolid source)
    {
        Initialise(reference);

        IList<XYZ> pointsToCheckSource = GetPointsToCheck(source);
        IList<Face> referenceFaces = GetReferenceFaces(reference);
        IList<XYZ> pointsToCheckReference = GetPointsToCheck(reference);
        IList<XYZ> distinctPoints = _rTreeXyzComparer.InitialiseAndDistinct(
            pointsToCheckSource.Concat(pointsToCheckReference).ToList(), _shortCurveTolerance);

        IList<double?> elevations = GetElevations(distinctPoints, referenceFaces);

        // The result of this call is not kept, so the returned list comes only from the next call.
        GetPointsWithValue(distinctPoints, elevations);
        return GetPointsWithValueWithChangedValue(distinctPoints, elevations);
    }

    /// <summary>
    /// Keeps the points that have an elevation and whose current Z already lies within
    /// Constants.Tolerance of it, and returns them at that elevation. Points with a null elevation
    /// are dropped.
    /// </summary>
    private IList<XYZ> GetPointsWithValueWithChangedValue(IList<XYZ> finPoints, IList<double?> elevations)
    {
        return finPoints.Select((s, index) => new { s, value = elevations[index] }).Where(x => x.value.HasValue)
            .Where(x => Math.Abs(x.s.Z - (double)x.value!) < Constants.Tolerance).Select(s => new XYZ(s.s.X, s.s.Y, (double)s.value!)).ToList();
    }

    /// <summary>
    /// Drops points whose elevation is null and moves the rest to their elevation, keeping X and Y.
    /// </summary>
    private IList<XYZ> GetPointsWithValue(IList<XYZ> finPoints, IList<double?> elevations)
    {
        return finPoints.Select((s, index) => new { s, value = elevations[index] }).Where(x => x.value.HasValue)
            .Select(s => new XYZ(s.s.X, s.s.Y, (double)s.value!)).ToList();
    }

    /// <summary>
    /// Initialises from source because no reference toposolid is given, so the tolerance comes from
    /// the source document.
    /// </summary>
    public IList<XYZ> Align(IList<Face> referenceFaces, Toposolid source)
    {
        Initialise(source);

        IList<XYZ> pointsToCheckSource = GetPointsToCheck(source);
        IList<double?> elevations = GetElevations(pointsToCheckSource, referenceFaces);

        return GetPointsToPaste(pointsToCheckSource, elevations);
    }

    /// <summary>
    /// Finds where the plan-view edges of the initial surface cross those of the edited surface,
    /// places each crossing at its elevation on the initial faces, and returns the crossings whose
    /// elevation on the edited faces differs from that by more than ten times Constants.Tolerance.
    /// </summary>
    public IList<XYZ> AlignByEdgeIntersectionPoints(Toposolid initial, Toposolid forEditing)
    {
        IList<Face> referenceFacesInitial = GetReferenceFaces(initial);
        IList<Curve> edgeCurvesInitial = GetFlatEdgeCurvesFromFaces(referenceFacesInitial);

        IList<Face> referenceFaces = GetReferenceFaces(forEditing);
        IList<Curve> edgeCurves = GetFlatEdgeCurvesFromFaces(referenceFaces);

        IList<XYZ> edgePointsInitial = Intersect(edgeCurvesInitial, edgeCurves);
        IList<double?> edgeElevationsInitial = GetElevations(edgePointsInitial, referenceFacesInitial);

        // Crossings that fall outside the initial faces get a null elevation and are dropped here.
        IList<XYZ> points = GetPointsWithValue(edgePointsInitial, edgeElevationsInitial);

        IList<double?> elevations = GetElevations(points, referenceFaces);

        return GetIntersectionPointsToPaste(points, elevations);
    }

    private IList<Curve> GetFlatEdgeCurvesFromFaces(IList<Face> faces)
    {
        IList<Curve> edgeCurves = GetEdgeCurvesFromFaces(faces);
        return FlatCurves(edgeCurves);
    }

    private IList<Curve> GetEdgeCurvesFromFaces(IList<Face> faces)
    {
        // The HashSet removes repeated Edge objects according to Edge equality, so an edge listed
        // in two face loops is converted only once.
        return faces.SelectMany(s => s.EdgeLoops.Cast<EdgeArray>()).SelectMany(s => s.Cast<Edge>()).ToHashSet().Select(s => s.AsCurve()).ToList();
    }

    /// <summary>
    /// Returns the points unchanged, still at the initial elevation, when the other elevation
    /// differs by more than ten times Constants.Tolerance. For example, with a tolerance t, a
    /// difference of 5t is not returned and a difference of 11t is.
    /// </summary>
    private IList<XYZ> GetIntersectionPointsToPaste(IList<XYZ> points, IList<double?> elevations)
    {
        return points.Select((s, index) => new { s, value = elevations[index] })
            .Where(x => x.value.HasValue).Where(x => Math.Abs(x.s.Z - (double)x.value!) > Constants.Tolerance * 10)
            .Select(s => s.s).ToList();
    }

    /// <summary>
    /// Returns border points of the initial toposolid that either have no elevation on the edited
    /// top faces or whose Z differs from it beyond Constants.Tolerance, still at their original
    /// coordinates.
    /// </summary>
    public IList<XYZ> AlignBorderPoints(Toposolid initialToposolid, Toposolid forEditing)
    {
        IList<XYZ> pointsToCheckSource = GetBorderPoints(initialToposolid);
        IList<Face> referenceFaces = GetReferenceFaces(forEditing);
        IList<double?> elevations = GetElevations(pointsToCheckSource, referenceFaces);

        return GetPointsWithoutElevationOrWithChangedElevation(pointsToCheckSource, elevations);
    }

    public IList<XYZ> AlignByEdgeIntersectionPoints(Toposolid initial, ITopoElement forEditing)
    {
        IList<Face> referenceFacesInitial = GetReferenceFaces(initial);
        IList<Curve> edgeCurvesInitial = GetFlatEdgeCurvesFromFaces(referenceFacesInitial);

        IList<Face> referenceFaces = forEditing.GetCopyOfTopFaces();
        IList<Curve> edgeCurves = GetFlatEdgeCurvesFromFaces(referenceFaces);

        IList<XYZ> edgePointsInitial = Intersect(edgeCurvesInitial, edgeCurves);
        IList<double?> edgeElevationsInitial = GetElevations(edgePointsInitial, referenceFacesInitial);

        IList<XYZ> points = GetPointsWithValue(edgePointsInitial, edgeElevationsInitial);

        IList<double?> elevations = GetElevations(points, referenceFaces);

        return GetIntersectionPointsToPaste(points, elevations);
    }

    private IList<XYZ> GetPointsWithoutElevationOrWithChangedElevation(IList<XYZ> points, IList<double?> elevations)
    {
        // The tuple keeps each point paired with its elevation, so the index alignment holds
        // through the filtering.
        return points.Select((s, index) => (s, value: elevations[index]))
            .Where((x, index) => ElevationNullOrChanged(x)).Select(s => s.s)
            .Where(x => x != null).ToList();
    }

    private bool ElevationNullOrChanged((XYZ s, double? value) valueTuple)
    {
        return valueTuple.value == null || Math.Abs(valueTuple.s.Z - (double)valueTuple.value) > Constants.Tolerance;
    }

    private IList<XYZ> GetBorderPoints(Toposolid toposolid)
    {
        IEnumerable<Face> referenceFaces = HostObjectUtils.GetTopFaces(toposolid)
            .Select(toposolid.GetGeometryObjectFromReference).OfType<Face>();

        // An edge shared by two top faces appears in both loops; counting by Edge equality and
        // keeping only the edges seen once leaves the outer boundary, which is then tessellated
        // into points.
        return referenceFaces.SelectMany(s => s.EdgeLoops.Cast<EdgeArray>()).SelectMany(s => s.Cast<Edge>())
            .GroupBy(x => x)
            .Where(x => x.Count() == 1).Select(s => s.Key.AsCurve()).SelectMany(s => s.Tessellate()).ToList();
    }

    private IList<XYZ> Intersect(IList<Curve> firstCurves, IList<Curve> secondCurves)
    {
        // The tree holds the first set, and each curve of the second set queries it, so only pairs
        // with overlapping rectangles reach Curve.Intersect.
        RTree<Curve> tree = CreateTree(firstCurves);
        return secondCurves.SelectMany(s => IntersectCurveWithTree(s, tree)).ToList();
    }

    private IEnumerable<XYZ> IntersectCurveWithTree(Curve curve, RTree<Curve> tree)
    {
        RTree.Rectangle rectangle = _rectangleCreator.GetRectangle(curve);
        return tree.Intersects(rectangle).SelectMany(s => IntersectCurves(curve, s)).ToList();
    }

    private IEnumerable<XYZ> IntersectCurves(Curve firstCurve, Curve secondCurve)
    {
        SetComparisonResult result = firstCurve.Intersect(secondCurve, out IntersectionResultArray? results);
        // Any result other than Overlap yields no points for this pair.
        if (!result.Equals(SetComparisonResult.Overlap))
        {
            return new List<XYZ>();
        }

        // Crossings within Constants.Tolerance of an end point of either curve are discarded, so
        // touching ends and shared vertices are not reported as crossings.
        List<XYZ> endPoints = GetEndPoints(firstCurve).Concat(GetEndPoints(secondCurve)).ToList();
        return results.Cast<IntersectionResult>().Select(s => s.XYZPoint).Where(x => x is not null).Where(x => endPoints.All(y => y.DistanceTo(x) > Constants.Tolerance))
            .ToList();
    }

    private IList<XYZ> GetEndPoints(Curve curve)
    {
        // Takes index 0 and index 1, the start and end points of the curve.
        return Enumerable.Range(0, 2).Select(curve.GetEndPoint).ToList();
    }

    private RTree<Curve> CreateTree(IList<Curve> curves)
    {
        return _rectangleCreator.GetTree(curves);
    }

    private IList<Curve> GetFlatEdgeCurves(Toposolid toposolid)
    {
        IList<Curve> edgeCurves = GetEdgeCurves(toposolid);
        return FlatCurves(edgeCurves);
    }

    private IList<Curve> FlatCurves(IList<Curve> curves)
    {
        IList<Curve> flatedCurve = GeomUtils.FlatCurves(curves);
        // Null curves returned by GeomUtils.FlatCurves are removed so that the tree and
        // intersection code get only non-null curves.
        return flatedCurve.Where(x => x != (Curve)null!).ToList();
    }

    private IList<Curve> GetEdgeCurves(Toposolid toposolid)
    {
        IEnumerable<Face> referenceFaces = HostObjectUtils.GetTopFaces(toposolid)
            .Select(toposolid.GetGeometryObjectFromReference).OfType<Face>();

        return referenceFaces.SelectMany(s => s.EdgeLoops.Cast<EdgeArray>()).SelectMany(s => s.Cast<Edge>()).ToHashSet().Select(s => s.AsCurve()).ToList();
    }

    private IList<XYZ> GetPointsToPaste(IList<XYZ> points, IList<double?> elevations)
    {
        // ElevationChanged already rejects null elevations, so every point that passes is moved to
        // its new Z; a point at Z 10.0 with elevation 10.5 passes when Constants.Tolerance is
        // below 0.5.
        return points.Select((s, index) => (s, value: elevations[index]))
            .Where((x, index) => ElevationChanged(x)).Select(SetNewElevation)
            .Where(x => x is not null).ToList();
    }

    private bool ElevationChanged((XYZ s, double? value) arg)
    {
        return arg.value != null && Math.Abs(arg.s.Z - (double)arg.value) > Constants.Tolerance;
    }

    private XYZ SetNewElevation((XYZ s, double? value) arg)
    {
        return arg.value == null ? null : new XYZ(arg.s.X, arg.s.Y, (double)arg.value);
    }

    private IList<Face> GetReferenceFaces(Toposolid toposolid)
    {
        // Top-face references are resolved to geometry objects, and any that are not faces are
        // skipped.
        return HostObjectUtils.GetTopFaces(toposolid).Select(toposolid.GetGeometryObjectFromReference)
            .Where(x => x is Face).Cast<Face>().ToList();
    }

    private IList<double?> GetElevations(IList<XYZ> points, IList<Face> referenceFaces)
    {
        // The aligner's result is read by index, one entry per input point.
        return _pointsAligner.Align(points, referenceFaces);
    }

    private IList<XYZ> GetPointsToCheck(Toposolid source)
    {
        IList<Face> faces = GetReferenceFaces(source);
        // Null meshes add no vertices in the next step, and the merged vertices are deduplicated
        // within the short curve tolerance.
        IList<Mesh> meshes = faces.Select(s => s.Triangulate(2)).ToList();
        List<XYZ> points = meshes.SelectMany(s => s?.Vertices ?? new List<XYZ>()).ToList();
        return _rTreeXyzComparer.InitialiseAndDistinct(points, _shortCurveTolerance);
    }

    /// <summary>
    /// Stores the document of the given toposolid and copies its application's ShortCurveTolerance
    /// for later deduplication.
    /// </summary>
    private void Initialise(Toposolid reference)
    {
        _doc = reference.Document;
        _shortCurveTolerance = _doc.Application.ShortCurveTolerance;
    }
}
