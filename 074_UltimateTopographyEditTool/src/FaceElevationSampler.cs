/*
 * Sets new heights on topography points by sampling the top faces of some geometry.
 * LinkFacesToPoints first stores the faces' vertical extent in _min and _max, which every later
 * vertical probe reads, so it must run before any sampling. For each point, a vertical line from
 * below to above that extent is intersected with every face, and the lowest hit becomes the
 * point's elevation. Points with no hit are left out of the edit. The remaining points and heights
 * go to the point editor together, in matching order.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class FaceElevationSampler : ISurfaceFaceLinker
{
    private readonly ITopoPointEditor _pointEditor;
    private readonly IRectangleIndexer _faceBounds;

    /// <summary>
    /// The first entry is no shift and the other four are unit horizontal directions. GetElevation
    /// scales them by 0.001 to nudge a missed probe sideways.
    /// </summary>
    private readonly IList<XYZ> _verticalOffsets = new List<XYZ>()
    {
        XYZ.Zero,
        XYZ.BasisX,
        XYZ.BasisX.Negate(),
        XYZ.BasisY,
        XYZ.BasisY.Negate()
    };

    private double _min;
    private double _max;

    public FaceElevationSampler(ITopoPointEditor pointEditor, IRectangleIndexer faceBounds)
    {
        _pointEditor = pointEditor;
        _faceBounds = faceBounds;
    }

    public void LinkFacesToPoints(
        IList<ITopoPoint> points,
        IList<Face> topFaces)
    {
        (_min, _max) = GetMinAndMax(topFaces);
        var elevation = GetElevation(points, topFaces);
        var topoPoints = elevation.Select(x => x.Item1).ToList();
        // Item2 always has a value here, because GetElevation keeps only pairs that have one.
        var elevations = elevation.Select(x => x.Item2.Value).ToList();
        _pointEditor.EditPoints(topoPoints, elevations);
    }

    private (double, double) GetMinAndMax(
        IList<Face> topFaces)
    {
        var topBounds = _faceBounds.ComputeBounds(topFaces);
        // Dimension 2 of the bounds is Z. Widening by 1 on each side starts the probe line below
        // the faces and ends it above them; faces spanning Z 10 to 25 give a line from 9 to 26.
        var min = topBounds.get(2).Value.min - 1;
        var max = topBounds.get(2).Value.max + 1;
        
        return ((double)min, (double)max);
    }

    private IList<(ITopoPoint, double?)> GetElevation(
        IList<ITopoPoint> points,
        IList<Face> topFaces)
    {
        return points
            .Select(point => (point, GetElevation(point, topFaces)))
            .Where(x => x.Item2.HasValue)
            .ToList();
    }

    private double? GetElevation(
        ITopoPoint point,
        IList<Face> topFaces)
    {
        // Tries the XY position from point.MoveTo() first, then shifts of 0.001 along +X, -X, +Y
        // and -Y, and returns the first that hits a face. A point on a face edge that misses at
        // (10, 5) may hit at (10.001, 5).
        foreach (var offset in _verticalOffsets)
        {
            var newXyz = point.MoveTo() + offset * 0.001;
            var elevation = GetElevation(newXyz, topFaces);

            if (elevation.HasValue)
                return elevation;
        }

        return null;
    }

    private double? GetElevation(
        XYZ xyz,
        IList<Face> topFaces)
    {
        var bottomPoint = GetVerticalPoint(xyz, _min);
        var topPoint = GetVerticalPoint(xyz, _max);
        // A bound line from _min up to _max; the height of its intersection point is used as the elevation.
        var line = Line.CreateBound(bottomPoint, topPoint);

        // When several faces are hit, the lowest height wins; FirstOrDefault on double? yields
        // null if no face is hit.
        return topFaces
            .Select(face => GetElevation(face, line))
            .Where(x => x.HasValue)
            .OrderBy(x => x.Value)
            .FirstOrDefault();
    }

    private double? GetElevation(
        Face face,
        Line line)
    {
        var intersection = face.Intersect(line, out var intersectionResults);
        // Only an Overlap result counts as a hit; any other result gives no height for this face.
        if (!intersection.Equals(SetComparisonResult.Overlap))
            return null;

        // A line can meet one face more than once; the lowest Z is kept.
        return intersectionResults
            .Cast<IntersectionResult>()
            .Select(x => x.XYZPoint.Z)
            .OrderBy(x => x)
            .FirstOrDefault();
    }

    private XYZ GetVerticalPoint(
        XYZ xyz,
        double z)
    {
        return new XYZ(xyz.X, xyz.Y, z);
    }
}
