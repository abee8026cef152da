/*
 * Holds one triangle: a circumcircle, an area, three vertex indices, and three edge indices (-1 by
 * default), each edge with a flag, plus a list of tags. Lookups walk the vertices cyclically
 * through NextIndex and PrevIndex, so edge i runs from vertex i to vertex (i+1) mod 3. The fields
 * are readonly, but the arrays and the Tags list they hold can still be changed.
 */
using System.Collections.Generic;
using System.Linq;

internal readonly struct TriangleTopology
{
    public readonly Circumcircle Mesh;

    public readonly double Area;

    public readonly int[] VertexIndices;

    public readonly int[] EdgeIndices;

    public readonly bool[] EdgeFlags;

    public readonly List<int> Tags;

    public readonly bool IsDegenerate;
    public static readonly int[] NextIndex = new[] { 1, 2, 0 };
    public static readonly int[] PrevIndex = new[] { 2, 0, 1 };

    public TriangleTopology(Circumcircle circle, double area,
              int vertex0, int vertex1, int vertex2,
              int edge0 = -1, int edge1 = -1, int edge2 = -1,
              bool flag0 = false,
              bool flag1 = false,
              bool flag2 = false,
              IEnumerable<int> tags = null)
    {
        Mesh = circle;
        Area = area;
        // Any vertex index below 3 sets IsDegenerate, and ToString then opens with a warning line.
        IsDegenerate = (vertex0 < 3 || vertex1 < 3 || vertex2 < 3);
        VertexIndices = new[]
                  {
                      vertex0, vertex1,
                      vertex2
                  };
        EdgeIndices = new[]
                  {
                      edge0, edge1,
                      edge2
                  };
        EdgeFlags = new[]
                  {
                      flag0,
                      flag1,
                      flag2
                  };
        // Tags are copied, so later changes to the caller's sequence do not reach this triangle.
        Tags = tags != null
                  ? new List<int>(tags)
                  : new List<int>();
    }

    public int IndexOfVertex(int vertex)
    {
        int result;
        for (var i = 0; i < 3; i++)
        {
            if (VertexIndices[i] != vertex)
            {
                continue;
            }

            result = i;
            return result;
        }

        result = -1;
        return result;
    }

    public int IndexOfEdge(int start, int end)
    {
        int result;
        for (var i = 0; i < 3; i++)
        {
            // Direction matters here. For vertices [5, 8, 9], IndexOfEdge(8, 9) is 1, while
            // IndexOfEdge(9, 8) is -1.
            if (VertexIndices[i] != start || VertexIndices[NextIndex[i]] != end)
            {
                continue;
            }

            result = i;
            return result;
        }

        result = -1;
        return result;
    }

    public int IndexOfEdgeEitherWay(int start, int end)
    {
        int result;
        for (var i = 0; i < 3; i++)
        {
            // && binds tighter than ||, so a match needs start at position i and end at either
            // neighbour. For [5, 8, 9], (9, 8) matches at 2 through PrevIndex; the result is the
            // position of start, while the edge joining 8 and 9 is edge 1.
            if (VertexIndices[i] != start ||
                VertexIndices[NextIndex[i]] != end && VertexIndices[PrevIndex[i]] != end)
            {
                continue;
            }

            result = i;
            return result;
        }

        result = -1;
        return result;
    }

    public override string ToString()
    {
        var text = string.Empty;
        for (var i = 0; i < 3; i++)
        {
            text = text + EdgeIndices[i] + "\tblkStatus: " + EdgeFlags[i] + (i == 2 ? string.Empty : "; ");
        }

        var result =
            $"{(IsDegenerate ? "WARNING! This is a missing triangle!\r\n" : string.Empty)}\tblkStatus: {string.Join("\t", VertexIndices.Select(index => index))} ( {text} )";

        return result;
    }
}
