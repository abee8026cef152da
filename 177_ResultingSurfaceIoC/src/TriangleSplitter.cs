/*
 * Collects the tree triangles that lie on or around a given plane triangle and rebuilds them into
 * one triangulated surface. FindNeighbors runs three passes over the R-tree: triangles cut by the
 * plane copy, triangles cut by thin strip triangles along the plane's borders, and the remaining
 * triangles in their joint bounding box whose corners all lie on the offset plane. Each accepted
 * batch becomes a triangulator link appended to one chain, which is finally triangulated and
 * filtered against the plane. A seen set stops later passes from taking triangles an earlier pass
 * already used. SetFields must run first, because every link creation reads the document and
 * factory it stores.
 */
using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class TriangleSplitter : ITriangleNeighborFinder
{
    private readonly ITriangulationService _triangulationService;
    private readonly TriangleFilter2 _triangleFilter;
    private readonly ISpatialIndexBuilder _spatialIndexBuilder;
    private Autodesk.Revit.DB.Document _document;
    private TriangulatorFactory _triangulatorFactory;
    private ContourTool _contourTool;

    public TriangleSplitter(ITriangulationService triangulationService, TriangleFilter2 triangleFilter, ISpatialIndexBuilder spatialIndexBuilder)
    {
        _triangulationService = triangulationService;
        _triangleFilter = triangleFilter;
        _spatialIndexBuilder = spatialIndexBuilder;
    }

    public IList<ITriangle> FindNeighbors(Autodesk.Revit.DB.Document document, ITriangle plane, RTree.RTree<ITriangle> tree, int binsCount)
    {
        // Must precede GetConvertable below, which needs _triangulatorFactory and _document.
        SetFields(document);
        var trianglesAdded = GetTriangleBorders(plane);
        // Seeding the set with the plane itself keeps the tree queries from returning it as its
        // own neighbour.
        var savedIntersectingTriangles = new HashSet<ITriangle> {plane };
        var planeCopy = GetTriangleOnPlane(plane);
        // The chain starts with a link built from the plane copy's own points.
        var chain = GetConvertable(new List<ITriangle> { planeCopy });

        foreach (var neighbourTriangle in tree
                     .Intersects(planeCopy.Rectangle)
                     .Where(x => !savedIntersectingTriangles.Contains(x))
                     .ToList())
        {
            // The neighbour's intersection lines are cleared and refilled here, so the lock keeps
            // that sequence whole for callers locking the same triangle.
            lock (neighbourTriangle)
            {
                neighbourTriangle.ClearIntersectionLines();
                var intersectionLines = planeCopy.GetIntersectionPoints(neighbourTriangle);
                // Border strips are checked only for neighbours that the plane itself cuts.
                if (!CollectionChecks.AnyItem(intersectionLines))
                {
                    continue;
                }
                neighbourTriangle.AddIntersectionLines(intersectionLines);

                foreach (var trianglesAddedVariable in trianglesAdded)
                {
                    var trianglesIntersection = trianglesAddedVariable.GetIntersectionPoints(neighbourTriangle);
                    if (CollectionChecks.AnyItem(trianglesIntersection))
                    {
                        neighbourTriangle.AddIntersectionLines(trianglesIntersection);
                    }
                }

                var containingTriangles = _triangulationService.HealSourceTree(document, neighbourTriangle);
                // Only pieces whose centers fall on planeCopy are kept.
                var triangles = GetTrianglesOnPlane(planeCopy, containingTriangles);
                if (!triangles.Any())
                {
                    continue;
                }
                // A neighbour is marked only when some piece lies on the plane; otherwise the
                // later passes may still pick it up.
                savedIntersectingTriangles.Add(neighbourTriangle);
                var convertable = GetConvertable(triangles);
                AppendLink(chain, convertable);

                // Once the chain reports no next link after an append, the whole search yields an
                // empty list.
                if (!chain.HasNext())
                {
                    return new List<ITriangle>();
                }
            }
        }

        // Second pass: tree triangles touching a border strip are appended whole, with no healing
        // or plane test.
        foreach (var triangle in trianglesAdded)
        {
            foreach (var neighbourTriangle in tree
                         .Intersects(triangle.Rectangle)
                         .Where(x => !savedIntersectingTriangles.Contains(x))
                         .ToList())
            {
                lock (neighbourTriangle)
                {
                    neighbourTriangle.ClearIntersectionLines();
                    var intersectionLines = triangle.GetIntersectionPoints(neighbourTriangle);
                    if (!CollectionChecks.AnyItem(intersectionLines))
                    {
                        continue;
                    }
                    savedIntersectingTriangles.Add(neighbourTriangle);
                    var convertable = GetConvertable(new List<ITriangle>{ neighbourTriangle });
                    AppendLink(chain, convertable);
                    if (!chain.HasNext())
                    {
                        return new List<ITriangle>();
                    }
                }
            }
        }
        // Only triangles not yet marked as seen are processed here, limited to the box around
        // the plane and its border strips.
        var intersectionPoints = GetBoundingBox(trianglesAdded.Append(planeCopy).ToList());
        // Unlike the passes above, this pass does not add to the seen set.
        var toProcess = tree
            .Intersects(intersectionPoints).ToList()
            .Where(x => !savedIntersectingTriangles.Contains(x)).ToList();
        using (_triangleFilter)
        {
            // The reference for AllPointsInside is the plane shifted by 0.001, not the plane
            // itself.
            _triangleFilter.ResetTriangles(new List<ITriangle>{planeCopy.Offset(0.001)});
            foreach (var intersectedTriangle in toProcess)
            {
                lock (intersectedTriangle)
                {
                    if (!AllPointsInside(intersectedTriangle)) continue;
                    var convertable = GetConvertable(new List<ITriangle>{intersectedTriangle});
                    AppendLink(chain, convertable);
                    if (!chain.HasNext())
                    {
                        return new List<ITriangle>();
                    }
                }
            }
        }

        var triangulated = chain.GetTriangles(_document);
        // The final result keeps only the triangulated triangles that BuildValidatedSurface
        // accepts against the plane offset by 0.001.
        return FilterByPlane(planeCopy, triangulated);
    }

    private IList<ITriangle> FilterByPlane(ITriangle plane, IList<ITriangle> triangles)
    {
        return _triangleFilter.BuildValidatedSurface(_document, triangles, new List<ITriangle> { plane.Offset(0.001) });
    }

    /// <summary>
    /// Stops at the first corner without a nearest surface point; a triangle with no points counts
    /// as inside.
    /// </summary>
    private bool AllPointsInside(ITriangle triangle)
    {
        foreach (var point in triangle.Points)
        {
            if (_triangleFilter.FindNearestSurfacePoint(point, false, true) == null)
            {
                return false;
            }
        }
        return true;
    }

    private void AppendLink(IChainLink chain, IChainLink link)
    {
        chain.SetNext(link);
    }

    private IList<ITriangle> GetTriangleBorders(ITriangle plane)
    {
        return plane.Borders.SelectMany(GetRevitLineBorders).ToList();
    }

    private IList<ITriangle> GetRevitLineBorders(IRevitLine border)
    {
        // Indices 0 and 1 give the border's two end points.
        var points = Enumerable.Range(0, 2)
            .Select(border.GetEndPoint).ToList();
        var secondaryPoints = points.Select(x => x.GetSecondaryOffset(0.0001)).ToList();
        // The two triangles (p0, p1, s0) and (p1, s0, s1) form a thin quad along the edge; for an
        // edge A–B with offset points A' and B', the strip covers A, B, A', B'.
        return new List<ITriangle>
        {
            new SurfaceTriangle(new List<EnvPoint>{points[0], points[1], secondaryPoints[0] }),
            new SurfaceTriangle(new List<EnvPoint>{ points[1], secondaryPoints[0], secondaryPoints[1]}),
        };
    }

    private IList<ITriangle> GetTrianglesOnPlane(ITriangle triangle, IList<ITriangle> triangles)
    {
        using (_triangleFilter)
        {
            // The filter is reset to the unshifted plane, so a piece counts as inside when its
            // center has a nearest surface point on it.
            _triangleFilter.ResetTriangles(new List<ITriangle> { triangle });
            return triangles.Where(Inside).ToList();
        }
    }

    private bool Inside(ITriangle triangle)
    {
        return _triangleFilter.FindNearestSurfacePoint(triangle.Center, false, true) != null;
    }

    private void SetFields(Autodesk.Revit.DB.Document document)
    {
        _document = document;
        _triangulatorFactory = new TriangulatorFactory(_triangulationService, DependencyContainer.GetGeometryHelper());
        _contourTool = ContourTool.EnvContour;
    }

    private IChainLink GetConvertable(IList<ITriangle> triangles)
    {
        // Each triangle's point list becomes one contour of the triangulator.
        var convertable = triangles.Select<ITriangle, IList<EnvPoint>>(x => x.Points).ToList();
        return _triangulatorFactory.CreateTriangulator(_document, convertable, _contourTool);
    }

    private RTree.Rectangle GetBoundingBox(List<ITriangle> triangles)
    {
        var points = triangles.SelectMany(x => x.Points).ToList();
        // Covers every corner of the plane copy and of all border strips; the third pass queries
        // the tree with this box.
        return _spatialIndexBuilder.ComputeBounds(points, 0.001, false);
    }

    private ITriangle GetTriangleOnPlane(ITriangle triangle)
    {
        var points = triangle.Points;
        return new SurfaceTriangle(points);
    }
}
