/*
 * Samples, for each XY point, the lowest elevation at which a vertical line hits any of a set of
 * faces. CalculateFaceDistances first stores the faces' Z span, widened by 1 on each side, in
 * _minZ and _maxZ, and builds an R-tree of the faces. ProbeDistance depends on both fields being
 * set this way before it runs. Each point is probed along a vertical line through it and, if
 * nothing is hit, through four points nudged by ProbeOffset. A point that no probe hits gets null.
 */
using Autodesk.Revit.DB;
using FloorToToposolidConverter.Entities.RectangleCreatorNS;
using System.Collections.Generic;
using System.Linq;

internal sealed class FaceDistanceCalculator : ElevationSampler
{
    private const double ProbeOffset = 0.001;

    private readonly IRectangleCreator _rectangleCreator;
    private double _minZ;
    private double _maxZ;
    /// <summary>
    /// Probes run in this order: the point itself, then +X, −X, +Y and −Y. For point (10, 5) the
    /// second probe is at (10.001, 5).
    /// </summary>
    private IList<XYZ> _probeOffsets = new List<XYZ> { XYZ.Zero, XYZ.BasisX, XYZ.BasisX.Negate(), XYZ.BasisY, XYZ.BasisY.Negate() };

    public FaceDistanceCalculator(IRectangleCreator rectangleCreator)
    {
        _rectangleCreator = rectangleCreator;
    }

    public IList<double?> CalculateFaceDistances(IList<XYZ> points, IList<Face> faces)
    {
        // Empty input gives an empty list, not a list of nulls.
        if (!points.Any() || !faces.Any())
            return new List<double?>();

        var (minZ, maxZ) = GetZRange(faces);
        _minZ = minZ;
        _maxZ = maxZ;
        var faceTree = BuildFaceTree(faces);
        return points.Select(point => FindDistance(point, faceTree)).ToList();
    }

    private RTree.RTree<Face> BuildFaceTree(IList<Face> faces)
    {
        return _rectangleCreator.GetTree(faces);
    }

    private (double, double) GetZRange(IList<Face> faces)
    {
        RTree.Rectangle rectangle = _rectangleCreator.GetRectangle(faces);
        float min = rectangle.get(2).Value.min - 1f;
        float max = rectangle.get(2).Value.max + 1f;
        return (min, max);
    }

    private double? FindDistance(XYZ point, RTree.RTree<Face> faceTree)
    {
        foreach (var offset in _probeOffsets)
        {
            var probePoint = point + offset * ProbeOffset;
            var distance = ProbeDistance(probePoint, faceTree);
            if (distance.HasValue)
                return distance;
        }
        return null;
    }

    private double? ProbeDistance(XYZ point, RTree.RTree<Face> faceTree)
    {
        var bottom = WithZ(point, _minZ);
        var top = WithZ(point, _maxZ);
        var probeLine = Line.CreateBound(bottom, top);
        RTree.Rectangle searchRectangle = _rectangleCreator.GetRectangle(probeLine, ProbeOffset, false);
        // The tree narrows the faces to those whose rectangles meet the probe's rectangle. Only
        // those faces are intersected exactly, and the lowest hit among them wins.
        return faceTree.Intersects(searchRectangle).ToList()
            .Select(face => IntersectFace(face, probeLine))
            .Where(distance => distance.HasValue)
            .OrderBy(distance => distance.Value)
            .FirstOrDefault();
    }

    private double? IntersectFace(Face face, Line probeLine)
    {
        var comparisonResult = face.Intersect(probeLine, out IntersectionResultArray intersectionResults);
        if (!comparisonResult.Equals(SetComparisonResult.Overlap))
            return null;

        return intersectionResults.Cast<IntersectionResult>()
            .Select(result => result.XYZPoint.Z)
            .OrderBy(z => z)
            .FirstOrDefault();
    }

    private XYZ WithZ(XYZ point, double z)
    {
        return new XYZ(point.X, point.Y, z);
    }
}
