/*
 * Links a TriPoint to neighbouring nodes on the left and right and optionally to a triangle; X
 * copies the point's X once, at construction.
 */
using MeshProcessing.Common.PolyTriangulation;

internal sealed class HalfEdge
{
    public TriPoint Point;
    public Triangle Triangle;
    public HalfEdge Left;
    public HalfEdge Right;
    public double X;

    public HalfEdge(TriPoint p)
    {
        Point = p;
        X = p.X;
    }

    public HalfEdge(TriPoint p, Triangle t)
    {
        Point = p;
        Triangle = t;
        X = p.X;
    }
}
