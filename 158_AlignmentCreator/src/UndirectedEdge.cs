/*
 * An edge between two ids, where equality and hashing ignore which id comes first and never look
 * at the end points.
 */
using Autodesk.Revit.DB;
using System;

internal sealed class UndirectedEdge
{

    public uint FirstId;

    public uint SecondId;

    public XYZ StartPoint;

    public XYZ EndPoint;

    public UndirectedEdge(XYZ start, XYZ end, uint firstId, uint secondId)
    {
        StartPoint = start;
        EndPoint = end;
        FirstId = firstId;
        SecondId = secondId;
    }

    public override int GetHashCode()
    {
        // The product is symmetric, so ids (2, 3) and (3, 2) both hash to 6, which agrees with
        // MatchesUnordered. In the default unchecked context, large products wrap before the cast.
        return (int)(FirstId * SecondId);
    }

    public bool MatchesUnordered(UndirectedEdge other)
    {
        return (FirstId.Equals(other.FirstId) && SecondId.Equals(other.SecondId)) ||
               (FirstId.Equals(other.SecondId) && SecondId.Equals(other.FirstId));
    }

    public override bool Equals(object obj)
    {
        var result = obj switch
        {
            null => false,
            _ when ReferenceEquals(this, obj) => true,
            _ when obj.GetType().Equals(GetType()) && MatchesUnordered((UndirectedEdge)obj) => true,
            _ => false
        };

        return result;
    }
}
