/*
 * Lazily enumerates Delaunay edges, Voronoi edges, triangles and Voronoi cells from the
 * triangulator's halfedge arrays. GetTriangles holds the start point index of each halfedge.
 * GetHalfedges holds each halfedge's twin, or -1 on the hull. EdgesAroundPoint is the fan walk
 * that IterateVoronoiCells builds each cell from.
 */
using AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces;
using AlignmentCreator.Geometry.Triangulation.Delaunay.Models;
using System;
using System.Collections.Generic;

internal sealed partial class DelaunayTriangulator
{
    public IEnumerable<IEdge> IterateDelaunayEdges()
    {
        for (int i = 0; i < GetTriangles().Length; i++)
        {
            // An interior edge has two twin halfedges, so only the one with the larger index
            // yields. Hull halfedges have twin -1 and always pass, so each edge appears exactly
            // once.
            if (i > GetHalfedges()[i])
            {
                var p = GetPoints()[GetTriangles()[i]];
                // The edge ends at the start of the next halfedge in the same triangle, which is
                // where halfedge i ends.
                var q = GetPoints()[GetTriangles()[NextHalfedge(i)]];

                yield return new Edge(i, p, q);
            }
        }
    }

    public IEnumerable<IEdge> IterateVoronoiEdges(Func<int, IPoint> triangleVertexSelector = null)
    {
        if (triangleVertexSelector == null) triangleVertexSelector = GetVoronoiEdgeVertex;

        for (var e = 0; e < GetTriangles().Length; e++)
        {
            // This is the reverse of the Delaunay test: the smaller index of each twin pair
            // yields. Hull halfedges (twin -1) never yield, because a Voronoi edge needs a
            // triangle on both sides.
            if (e < GetHalfedges()[e])
            {
                var p1 = triangleVertexSelector(TriangleOfEdge(e));
                var p2 = triangleVertexSelector(TriangleOfEdge(GetHalfedges()[e]));

                yield return new Edge(e, p1, p2);
            }
        }
    }

    /// <summary>
    /// Get all halfedges that surround the point of the given incoming halfedge
    /// </summary>
    /// <param name="start"></param>
    /// <returns></returns>
    public IEnumerable<int> EdgesAroundPoint(int start)
    {
        var incoming = start;
        do
        {
            yield return incoming;
            var outgoing = NextHalfedge(incoming);
            // Stepping to the next halfedge leaves the point; crossing to its twin enters the
            // point again from the neighbouring triangle. The walk stops back at start, or at -1
            // on the hull.
            incoming = GetHalfedges()[outgoing];
        } while (incoming != -1 && incoming != start);
    }

    public IEnumerable<int> PointsOfTriangle(int t)
    {
        foreach (var edge in EdgesOfTriangle(t)) yield return GetTriangles()[edge];
    }

    public IEnumerable<ITriangle> IterateTriangles()
    {
        // Each triangle owns three halfedges, so the triangle count is the array length divided by
        // three.
        for (var t = 0; t < GetTriangles().Length / 3; t++) yield return new Triangle(t, GetTrianglePoints(t));
    }

    /// <summary>
    /// Get all cells in a Voronoi diagram
    /// </summary>
    /// <param name="triangleVertexSelector"></param>
    /// <returns></returns>
    public IEnumerable<IVoronoiCell> IterateVoronoiCells(Func<int, IPoint> triangleVertexSelector = null)
    {
        if (triangleVertexSelector == null) triangleVertexSelector = GetVoronoiCellVertex;

        var seenPoints = new HashSet<int>();
        var points = new List<IPoint>(10);

        // Only the points that aren't redundant will be handled
        for (var i = 0; i < GetTriangles().Length; i++)
        {
            // Halfedge i ends at point p, so i is an incoming halfedge that can start the fan
            // walk.
            var p = GetTriangles()[NextHalfedge(i)];
            //If not redundance then add it to list
            if (seenPoints.Add(p))
            {
                foreach (var e in EdgesAroundPoint(i))
                {
                    points.Add(triangleVertexSelector(TriangleOfEdge(e)));
                }
                // ToArray copies the reused buffer, so clearing it does not empty the yielded
                // cell.
                yield return new VoronoiCell(p, points.ToArray());
                // Clear a loop for find new trangle
                points.Clear();
            }
        }
    }
}
