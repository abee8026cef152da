/*
 * Gathers triangulation input points and closed polygon edges, then prepares a starting triangle
 * and linked half-edges from which triangles are built. The call order is: add points and
 * polygons, then PrepareBounds to compute two extra vertices and sort the points, then AddPoints
 * with a HalfEdge list to create the starting triangle and edgeMap. AddTriangle and RemoveTriangle
 * keep the working list current, and MarkInteriorTriangles copies the final triangles into the
 * triangles list.
 */
using System.Collections.Generic;
using MeshProcessing.Common.PolyTriangulation;

internal sealed class TriangulationBuilder
{
    /// <summary>
    /// Input points. These are sorted by comparer inside PrepareBounds, so indices refer to sorted
    /// order after that call.
    /// </summary>
    private List<TriPoint> points;
    private List<Triangle> triangles;

    /// <summary>
    /// Working triangle list, seeded with the starting triangle and changed through AddTriangle and
    /// RemoveTriangle.
    /// </summary>
    private List<Triangle> _callbackMergeOut;
    private List<Edge> _polygonEdges;
    private TriPoint headerNodeMin;
    private TriPoint headerNodeMax;
    private HalfEdge topLevel;
    private HalfEdge bottomLevel;
    private HalfEdge currentNode;

    /// <summary>
    /// Null until AddPoints with a HalfEdge list runs, so FindEdgeForPoint and
    /// AssignBoundaryTriangles need that call first.
    /// </summary>
    internal EdgeIndex edgeMap;
    private TriPoint.Comparer comparer;

    internal VertexIndex vertexRegistry;
    internal EdgeRecord constraints;

    internal TriangulationBuilder()
    {
        points = new List<TriPoint>();
        triangles = new List<Triangle>();
        _callbackMergeOut = new List<Triangle>();
        comparer = new TriPoint.Comparer();
        _polygonEdges = new List<Edge>();
        constraints = new EdgeRecord();
        vertexRegistry = new VertexIndex();
    }

    /// <summary>
    /// Appends a closed loop. If its last point equals its first, the repeat is dropped before the
    /// edges are made. For example, A,B,C,A added to an empty list keeps A,B,C and adds edges A-B,
    /// B-C and C-A. Empty input makes the index out of range and throws.
    /// </summary>
    public void AddPoints(List<TriPoint> inputPoints)
    {
        int pointOldCount = this.points.Count;
        this.points.AddRange(inputPoints);

        int pointCount = this.points.Count - 1;

        if (this.points[pointOldCount].Equals(this.points[pointCount]))
        {
            this.points.RemoveAt(pointCount--);
        }
        this.AddEdges(pointOldCount, pointCount);
    }

    public void AddPoint(TriPoint pt)
    {
        this.points.Add(pt);
    }

    public void AppendPolygonPoints(List<TriPoint> holePoints)
    {
        int pointOldCount = this.points.Count;
        this.points.AddRange(holePoints);

        int pointCount = this.points.Count - 1;

        if (this.points[pointOldCount].Equals(this.points[pointCount]))
        {
            this.points.RemoveAt(pointCount--);
        }
        this.AddEdges(pointOldCount, pointCount);
    }

    /// <summary>
    /// Returns the live list filled by MarkInteriorTriangles, not a copy.
    /// </summary>
    public List<Triangle> GetTriangles()
    {
        return this.triangles;
    }

    public List<Triangle> GetActiveTriangles()
    {
        return this._callbackMergeOut;
    }

    /// <summary>
    /// Needs at least one point. The margins are about 0.3 of the x and y extents. For example,
    /// with x from 0 to 10 and y from 0 to 20, the two vertices are near (-3,-6) and (13,-6). Both
    /// vertices use the minimum y minus the margin.
    /// </summary>
    public void PrepareBounds()
    {
        TriPoint triPoint2 = this.points[0];
        TriPoint triPoint1 = this.points[0];

        int i;
        TriPoint triPoint;
        for (i = 0; i < this.points.Count; i++)
        {
            triPoint = this.points[i];
            if (triPoint.X > triPoint2.X) triPoint2 = triPoint;
            if (triPoint.X < triPoint1.X) triPoint1 = triPoint;
        }

        TriPoint triPoint3 = this.points[0];
        TriPoint triPoint4 = this.points[0];

        for (i = 0; i < this.points.Count; i++)
        {
            triPoint = this.points[i];
            if (triPoint.Y > triPoint3.Y) triPoint3 = triPoint;
            if (triPoint.Y < triPoint4.Y) triPoint4 = triPoint;
        }
        double num = 0.30000001192092896 * (triPoint2.X - triPoint1.X);
        double num1 = 0.30000001192092896 * (triPoint3.Y - triPoint4.Y);
        this.headerNodeMin = new TriPoint(triPoint1.X - num, triPoint4.Y - num1);
        this.headerNodeMax = new TriPoint(triPoint2.X + num, triPoint4.Y - num1);

        // Sorting comes after the extents are found and before AddPoints with a HalfEdge list
        // reads points[0].
        this.points.Sort(this.comparer);
    }

    private void AddEdges(int startIndex, int endIndex)
    {
        for (int index = startIndex; index <= endIndex; ++index)
        {
            // The last index wraps to startIndex, which closes the loop.
            int end = index < endIndex ? index + 1 : startIndex;
            this._polygonEdges.Add(new Edge(this.points[index], this.points[end]));
        }
    }

    public TriPoint GetPoint(int i)
    {
        return this.points[i];
    }

    public void AddTriangle(Triangle t)
    {
        _callbackMergeOut.Add(t);
    }

    public HalfEdge FindEdgeForPoint(TriPoint point)
    {
        return this.edgeMap.FindHorizontalNeighborNode(point.X);
    }

    /// <summary>
    /// Creates the head and links main node
    /// </summary>
    /// <param name="array"></param>
    public void AddPoints(List<HalfEdge> array)
    {
        // The starting triangle joins the first sorted point and both extra vertices. Its three
        // vertices become half-edges linked in order topLevel, bottomLevel, currentNode, and
        // edgeMap is built from the first and last of these.
        Triangle triangle = new Triangle(this.points[0], this.headerNodeMin, this.headerNodeMax);
        this._callbackMergeOut.Add(triangle);
        this.topLevel = new HalfEdge(triangle.Points[1], triangle);
        this.bottomLevel = new HalfEdge(triangle.Points[0], triangle);
        this.currentNode = new HalfEdge(triangle.Points[2]);
        this.edgeMap = new EdgeIndex(this.topLevel, this.currentNode);
        this.topLevel.Next = this.bottomLevel;
        this.bottomLevel.Next = this.currentNode;
        this.bottomLevel.Previous = topLevel;
        this.currentNode.Previous = bottomLevel;
    }

    public void ReleaseEdge(HalfEdge candidate)
    {
    }

    public void AssignBoundaryTriangles(Triangle traingle)
    {
        // For each side with no neighbor, the half-edge at the vertex clockwise from that side's
        // vertex is given this triangle. A missing node is skipped.
        for (int index = 0; index < 3; ++index)
        {
            if (traingle.GetNeighbor(index) == null)
            {
                HalfEdge node = this.edgeMap.FindNode(traingle.PointCW(traingle.Points[index]));
                if (node != null) node.OriginalTriangle = traingle;
            }
        }
    }

    public void RemoveTriangle(Triangle triangle)
    {
        this._callbackMergeOut.Remove(triangle);
    }

    public void MarkInteriorTriangles(Triangle t)
    {
        // Flood fill that stops at constrained edges. The interior flag makes each triangle be
        // added once, and null neighbors are popped and ignored.
        Stack<Triangle> stack = new Stack<Triangle>();
        stack.Push(t);

        while (stack.Count != 0)
        {
            Triangle triangle = stack.Pop();
            if (triangle != null && !triangle.IsInterior())
            {
                triangle.IsInterior(true);
                this.triangles.Add(triangle);

                for (int index = 0; index < 3; ++index)
                    if (!triangle.ConstrainedEdge[index])
                        stack.Push(triangle.GetNeighbor(index));
            }
        }
    }

    public int GetPointCount()
    {
        return this.points.Count;
    }

    /// <summary>
    /// Only replaces the stored vertex; a starting triangle that was already built keeps its old
    /// one.
    /// </summary>
    public void SetLeftSuperVertex(TriPoint pointMin)
    {
        this.headerNodeMin = pointMin;
    }

    public TriPoint GetLeftSuperVertex()
    {
        return this.headerNodeMin;
    }
}
