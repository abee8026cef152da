/*
 * Projects topography points, free XYZ points and curves vertically onto a set of Revit faces.
 * Each call first takes the faces' Z range from their bounding rectangle, widened by Offset, and
 * builds an RTree of the faces. A point is then dropped onto a vertical line spanning that range;
 * faces whose boxes meet the line are intersected, and the lowest hit Z wins. When the point
 * itself misses, nearby XY positions are sampled in a fixed order. Init caches one tree for
 * repeated Align(points) calls, and Dispose clears it.
 */
using Autodesk.Revit.DB;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.PointsAlignerNS;

internal class PointsAligner : IPointsAligner, IDisposable
{
    private readonly ITopoManager _topoManager;
    private readonly IRectangleCreator _rectangleCreator;

    private double _minElevation;
    private double _maxElevation;

    /// <summary>
    /// Pads the Z range on both sides so the test line reaches past faces lying exactly at the
    /// lowest or highest elevation.
    /// </summary>
    private const double Offset = 0.001;

    /// <summary>
    /// Sample directions tried in order at each offset; Zero first checks the point itself. The
    /// tilted entries have a Z part that is discarded later, so their horizontal step is shorter
    /// than the offset: (7,7,4) normalizes to about (0.655,0.655,0.374), giving an XY shift of
    /// about (2.62,2.62) at offset 4.
    /// </summary>
    private IList<XYZ> _basises = new List<XYZ>()
    {
        XYZ.Zero,
        XYZ.BasisX,
        XYZ.BasisX.Negate(),
        XYZ.BasisY,
        XYZ.BasisY.Negate(),
        new XYZ(7, 7, 4).Normalize(),
        new XYZ(11, 7, 4).Normalize(),
        new XYZ(11, 11, 4).Normalize(),
        new XYZ(7, 11, 4).Normalize(),
    };

    /// <summary>
    /// Search radii in the order tried, not sorted; every direction is tried at 4 before any at 14.
    /// </summary>
    private IList<double> _offsets = new List<double>()
    {
        4,
        14,
        29,
        10,
        30
    };
    
    /// <summary>
    /// Tree kept by Init for Align(points); null until Init runs with faces, and null again after
    /// Dispose.
    /// </summary>
    private RTree<Face> _fieldTree;

    public PointsAligner(ITopoManager topoManager, IRectangleCreator rectangleCreator)
    {
        _topoManager = topoManager;
        _rectangleCreator = rectangleCreator;
    }

    /// <summary>
    /// Returns false when either list is empty or no point hits a face; otherwise only the points
    /// that hit are written back through the topo manager, each with its own elevation.
    /// </summary>
    public bool Align(IList<ITopoPoint> topoPoints, IList<Face> faces)
    {
        if (!faces.Any() || !topoPoints.Any())
        {
            return false;
        }

        RTree<Face> facesTree = default;
        IList<(ITopoPoint, double?)> collected = default;
      
        var result = GetElevations(faces);
        _minElevation = result.Item1;
        _maxElevation = result.Item2;
        
        facesTree = _rectangleCreator.GetTree(faces);
        collected = CollectResult(topoPoints, facesTree);

        if (!collected.Any())
        {
            return false;
        }

        var points = collected.Select(s => s.Item1).ToList();
        // CollectResult kept only entries with a value, so .Value never meets null here.
        var elevations = collected.Select(s => s.Item2.Value).ToList();

        _topoManager.ChangePointsElevationIndividually(points, elevations);

        return true;
    }

    /// <summary>
    /// The result list matches points by index, with null for points that hit no face even after
    /// the offset search.
    /// </summary>
    public IList<double?> Align(IList<XYZ> points, IList<Face> faces)
    {
        RTree<Face> facesTree = default;
       
        if (!points.Any() || !faces.Any())
        {
            return new List<double?>();
        }

        var result = GetElevations(faces);
        _minElevation = result.Item1;
        _maxElevation = result.Item2;
        
        facesTree = CreateRtreeFromFaces(faces);

        return points.Select(s => GetElevation(s, facesTree)).ToList();
    }

    /// <summary>
    /// Each result curve matches its input by index; a curve none of whose tessellated points hit a
    /// face comes back as null.
    /// </summary>
    public IList<Curve> Align(IList<Curve> curves, IList<Face> faces)
    {
        RTree<Face> facesTree = default;
       
        if (!curves.Any() || !faces.Any())
        {
            return new List<Curve>();
        }

        var result = GetElevations(faces);
        _minElevation = result.Item1;
        _maxElevation = result.Item2;

        facesTree = CreateRtreeFromFaces(faces);

        return curves.Select(s => ElevateCurve(s, facesTree)).ToList();
    }

    /// <summary>
    /// Must run before Align(points). With empty faces it returns without touching the bounds or
    /// the cached tree.
    /// </summary>
    public void Init(IList<Face> faces)
    {
        if (!faces.Any())
        {
            return;
        }

        var elevations = GetElevations(faces);

        _minElevation = elevations.Item1;

        _fieldTree = CreateRtreeFromFaces(faces);

        _maxElevation = elevations.Item2;
    }

    /// <summary>
    /// Uses _fieldTree from Init, but _minElevation and _maxElevation from whichever of Init or the
    /// face-taking Align overloads ran last.
    /// </summary>
    public IList<double?> Align(IList<XYZ> points)
    {
        return points.Select(s => GetElevation(s, _fieldTree)).ToList();
    }

    /// <summary>
    /// Points that miss keep their own Z, so a partly covered curve is raised or lowered only where
    /// it lies over faces. Two tessellated points become a line; more become a non-periodic Hermite
    /// spline through them.
    /// </summary>
    private Curve ElevateCurve(Curve curve, RTree<Face> facesTree)
    {
        var result = curve.Tessellate();
        var elevations = result.Select(s => GetElevation(s, facesTree)).ToList();

        if (!elevations.Any(a => a.HasValue))
        {
            return null;
        }
        
        var points = result.Select((s, index) =>
            s.SetElevation(elevations[index].HasValue
                ? elevations[index].Value
                : s.Z)).ToList();

        if (result.Count == 2)
        {
            return Line.CreateBound(points[0], points[1]);
        }

        return HermiteSpline.Create(points, false);
    }

    private RTree<Face> CreateRtreeFromFaces(IList<Face> faces)
    {
        return _rectangleCreator.GetTree(faces);
    }
    
    private (double, double) GetElevations(IList<Face> faces)
    {
        var rectangle = _rectangleCreator.GetRectangle(faces);
        // Dimension 2 of the RTree rectangle is Z; its float min and max are padded by Offset.
        float minElevation = rectangle.get(2).Value.min - (float)Offset;
        float maxElevation = rectangle.get(2).Value.max + (float)Offset;
        return (minElevation, maxElevation);
    }

    private IList<(ITopoPoint, double?)> CollectResult(IList<ITopoPoint> topoPoints, RTree<Face> faces)
    {
        return topoPoints.Select(s => (s, GetElevation(s.XYZPoint, faces))).Where(x => x.Item2.HasValue).ToList();
    }

    private double? GetElevation(XYZ iniPoint, RTree<Face> faces)
    {
        // Offsets form the outer loop, so the first hit in the order of _offsets, then _basises,
        // is returned rather than the nearest one.
        foreach (var offset in _offsets)
        {
            foreach (var basis in _basises)
            {
                XYZ point = iniPoint + (basis * offset);
                var elevation = GetElevationForPoint(point, faces);
                if (elevation.HasValue)
                {
                    return elevation;
                }
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Builds a vertical line at the point's XY from the min to the max bound, uses its box to
    /// fetch candidate faces from the tree, and returns the lowest Z among their hits, or null when
    /// none hit.
    /// </summary>
    private double? GetElevationForPoint(XYZ point, RTree<Face> facesTree)
    {
        var pointsOnMax = SetElevationToPoint(point, _maxElevation);
        var pointsOnMin = SetElevationToPoint(point, _minElevation);

        var testLine = Line.CreateBound(pointsOnMin, pointsOnMax);
        var testoRectangle = _rectangleCreator.GetRectangle(testLine);

        return facesTree.Intersects(testoRectangle).ToList()
            .Select(f => MinElevationOfIntersection(f, testLine)).Where(x => x.HasValue).OrderBy(x => x.Value)
            .FirstOrDefault();
    }

    private double? MinElevationOfIntersection(Face face, Line line)
    {
        // Only Overlap is treated as a hit; any other comparison result yields null.
        var comparison = face.Intersect(line, out var intersections);

        if (!comparison.Equals(SetComparisonResult.Overlap))
        {
            return null;
        }

        // A line can cross a face more than once; the lowest crossing is kept.
        var arr = intersections.Cast<IntersectionResult>().Select(s => s.XYZPoint.Z).OrderBy(x => x).ToList();

        return arr.FirstOrDefault();
    }

    private XYZ SetElevationToPoint(XYZ point, double elevation)
    {
        return new XYZ(point.X, point.Y, elevation);
    }

    public void Dispose()
    {
        _fieldTree = null;
    }
}
