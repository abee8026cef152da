/*
 * One edge of a mesh triangle, holding its vertex indices and points, the owning triangle and that
 * triangle's edge number. Equality and hashing use only the two indices and ignore their order. An
 * edge reached from both neighbouring triangles therefore acts as one key in hash collections.
 */
using Autodesk.Revit.DB;

sealed class TriangleEdge
{
    public uint StartIndex;
    public uint EndIndex;
    public XYZ StartPoint;
    public XYZ EndPoint;
    public MeshTriangle EdgeTriangle;
    public int EdgeIndex = 0;

    public TriangleEdge(XYZ startPoint, XYZ endPoint, uint startIndex, uint endIndex, MeshTriangle edgeTriangle, int edgeIndex)
    {
        StartPoint = startPoint;
        EndPoint = endPoint;
        StartIndex = startIndex;
        EndIndex = endIndex;
        EdgeTriangle = edgeTriangle;
        EdgeIndex = edgeIndex;
    }

    public override int GetHashCode()
    {
        // The product is symmetric, so 3→5 and 5→3 both hash to 15, in line with IsSameEdge.
        int hash = (int)(StartIndex * EndIndex);
        return hash;
    }

    public bool IsSameEdge(TriangleEdge other)
    {
        bool same = StartIndex.Equals(other.StartIndex) && EndIndex.Equals(other.EndIndex)
            || StartIndex.Equals(other.EndIndex) && EndIndex.Equals(other.StartIndex);
        return same;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        return obj.GetType().Equals(GetType()) && IsSameEdge((TriangleEdge)obj);
    }
}
