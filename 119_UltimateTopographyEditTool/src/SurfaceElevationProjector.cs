/*
 * Finds surface heights for plan positions by dropping vertical lines through faces held in an
 * R-tree. Each public entry that builds a tree first stores a Z range taken from the faces'
 * bounds. FindElevation probes the given point and nearby points until ProbeElevation hits a face,
 * and it takes the lowest hit. The three CheckFaces overloads build a new tree on every call, for
 * profile points, plain points or curves. ComputeElevations(faces) keeps its tree in faceTree for
 * later ComputeElevations(points) calls, which need that tree set first; Dispose drops it.
 */
using Autodesk.Revit.DB;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using Curve = Autodesk.Revit.DB.Curve;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SurfaceElevationProjector : IFaceCalculator, IDisposable
{
    private readonly IProfileEditor profileEditor;

    private readonly ISpatialIndexer spatialIndexer;

    /// <summary>
    /// Used with probeOffsets by FindElevation. The zero direction keeps the point in place, and
    /// the other eight are unit horizontal vectors along the axes and diagonals.
    /// </summary>
    private IList<XYZ> probeDirections = new List<XYZ>
    {
        XYZ.Zero,
        XYZ.BasisX,
        XYZ.BasisX.Negate(),
        XYZ.BasisY,
        XYZ.BasisY.Negate(),
        new XYZ(1, 1, 0).Normalize(),
        new XYZ(-1, 1, 0).Normalize(),
        new XYZ(-1, -1, 0).Normalize(),
        new XYZ(1, -1, 0).Normalize()
    };

    /// <summary>
    /// Tried in this order in the outer loop, so offset 0 probes the point itself before any point
    /// shifted by 0.001, 0.005, 0.01 and finally 0.03.
    /// </summary>
    private IList<double> probeOffsets = new List<double>
    {
        0, 0.001, 0.005, 0.01, 0.03
    };

    /// <summary>
    /// Probe line limits. Every public entry that gets non-empty input overwrites them, except
    /// ComputeElevations(points), which uses the last stored values.
    /// </summary>
    private double minElevation;

    private double maxElevation;

    /// <summary>
    /// Set only by ComputeElevations(faces) and cleared by Dispose. An empty face list leaves the
    /// previous tree and range in place.
    /// </summary>
    private RTree<Face> faceTree;

    public SurfaceElevationProjector(
        IProfileEditor pointSolidDictionaryConverter,
        ISpatialIndexer rTreeFaceInfoAcquirer)
    {
        this.profileEditor = pointSolidDictionaryConverter;
        this.spatialIndexer = rTreeFaceInfoAcquirer;
    }

    public bool CheckFaces(
        IList<IProfilePoint> pointsCollection,
        IList<Face> facesCollection)
    {
        if (!facesCollection.Any() || !pointsCollection.Any())
        {
            return false;
        }

        (double min, double max) range = GetElevationRange(facesCollection);

        minElevation = range.min;
        maxElevation = range.max;

        var faceRTree = spatialIndexer.BuildFaceTree(facesCollection);

        // Profile points whose segment point finds no face are dropped here, so the two lists
        // passed to ApplyElevations keep the same length and stay in step.
        var pointsZCoordinate = GetPointElevations(pointsCollection, faceRTree);

        if (!pointsZCoordinate.Any())
        {
            return false;
        }

        var listOfPoints = pointsZCoordinate.Select(t => t.Item1).ToList();

        var solidMeshLinesNumberList = pointsZCoordinate.Select(t => t.Item2.Value).ToList();

        profileEditor.ApplyElevations(listOfPoints, solidMeshLinesNumberList);

        return true;
    }

    public IList<double?> CheckFaces(
        IList<XYZ> xyzList,
        IList<Face> facesCollectionFromSolids)
    {
        if (!xyzList.Any() || !facesCollectionFromSolids.Any())
        {
            return new List<double?>();
        }

        (double min, double max) range = GetElevationRange(facesCollectionFromSolids);

        minElevation = range.min;
        maxElevation = range.max;

        var faceRTree = CreateFaceTree(facesCollectionFromSolids);

        // Returns one entry per input point, in order, with null where no face was found within
        // the probe offsets.
        return xyzList.Select(t => FindElevation(t, faceRTree)).ToList();
    }

    public IList<Curve> CheckFaces(IList<Curve> curvesCollection, IList<Face> facesCollectionFromSolids)
    {
        if (!curvesCollection.Any() || !facesCollectionFromSolids.Any())
        {
            return new List<Curve>();
        }

        (double min, double max) range = GetElevationRange(facesCollectionFromSolids);

        minElevation = range.min;
        maxElevation = range.max;

        var faceRTree = CreateFaceTree(facesCollectionFromSolids);

        // Returns one entry per input curve, with null where any tessellated point missed every
        // face.
        return curvesCollection.Select(t => ProjectCurve(t, faceRTree)).ToList();
    }

    public void ComputeElevations(IList<Face> faces)
    {
        if (!faces.Any())
        {
            return;
        }

        (double min, double max) range = GetElevationRange(faces);

        minElevation = range.min;
        maxElevation = range.max;

        faceTree = CreateFaceTree(faces);
    }

    public IList<double?> ComputeElevations(IList<Autodesk.Revit.DB.XYZ> points)
    {
        return points.Select(FindCachedElevation).ToList();
    }

    private Curve ProjectCurve(Curve curve, RTree<Face> tree)
    {
        var tessellatePoints = curve.Tessellate();
        var haightList = tessellatePoints.Select(t => FindElevation(t, tree)).ToList();

        if (haightList.Any(t => t == null))
        {
            return null;
        }

        // Keeps each point's X and Y and puts in the height found for the point at the same index.
        var modifiedPoints = tessellatePoints.Select((t, e) =>
        {
            t = WithElevation(t, haightList[e].Value);
            return t;
        }).ToList();

        // Two tessellated points give a straight line; more points are joined by a non-periodic
        // Hermite spline through the projected points.
        if (tessellatePoints.Count == 2)
        {
            return Line.CreateBound(modifiedPoints[0], modifiedPoints[1]);
        }
        else
        {
            return HermiteSpline.Create(modifiedPoints, false);
        }
    }

    private RTree<Face> CreateFaceTree(IList<Face> faces)
    {
        var rTree = spatialIndexer.BuildFaceTree(faces);

        return rTree;
    }

    private (double min, double max) GetElevationRange(IList<Face> faces)
    {
        var bounds = spatialIndexer.CreateBounds(faces);

        // Widened by 1 on each side, so the probe line is always at least 2 long. For example,
        // faces all at Z 10 give a line from 9 to 11, and Line.CreateBound needs distinct ends.
        var min = bounds.get(2).Value.min - 1;
        var max = bounds.get(2).Value.max + 1;

        return (min, max);
    }

    private IList<(IProfilePoint, double?)> GetPointElevations(IList<IProfilePoint> pointsCollection, RTree<Face> faceRTree)
    {
        var d = pointsCollection.Select(t => (t, FindElevation(t.GetSegment().GetPoint(), faceRTree)))
                                   .Where(t => t.Item2 != null).ToList();

        return d;
    }

    private double? FindElevation(XYZ point, RTree<Face> tree)
    {
        foreach (var b in probeOffsets)
        {
            foreach (var direction in probeDirections)
            {
                // With direction XYZ.Zero or offset 0 this is the point itself. The first non-null
                // height ends both loops.
                var probablePoint = point + (direction * b);

                var haightValue = ProbeElevation(probablePoint, tree);

                if (haightValue != null)
                {
                    return haightValue;
                }
            }
        }

        return null;
    }

    private double? ProbeElevation(XYZ point, RTree<Face> tree)
    {
        var startZ = WithElevation(point, minElevation);
        var finishZ = WithElevation(point, maxElevation);

        var line = Line.CreateBound(startZ, finishZ);

        // The bounds of the vertical line pick the candidate faces from the tree. Each candidate
        // is then intersected exactly, and the lowest height among all faces wins.
        var rect = spatialIndexer.CreateBounds(line, null);

        var d = tree.Intersects(rect).ToList().Select(t => IntersectFace(t, line)).Where(t => t != null).OrderBy(t => t.Value).FirstOrDefault();

        return d;
    }

    private double? IntersectFace(Face face, Autodesk.Revit.DB.Line line)
    {
        var intersectionResult = face.Intersect(line, out IntersectionResultArray resultant);

        // Only an Overlap result counts; any other result, such as Disjoint, means this face gives
        // no height.
        if (!intersectionResult.Equals(SetComparisonResult.Overlap))
        {
            return null;
        }

        // Takes the lowest intersection height among the intersection results.
        var firstIntersectionPoint = resultant.Cast<IntersectionResult>().Select(t => t.XYZPoint.Z).OrderBy(t => t).FirstOrDefault();

        return firstIntersectionPoint;
    }

    private XYZ WithElevation(XYZ point, double elevation)
    {
        return new XYZ(point.X, point.Y, elevation);
    }

    public void Dispose()
    {
        faceTree = null;
    }

    private double? FindCachedElevation(XYZ point)
    {
        return FindElevation(point, faceTree);
    }
}
