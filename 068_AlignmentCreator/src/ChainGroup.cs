/*
 * Holds an index and a list of points, together with a Transformation for that list.
 */
using System.Collections.Generic;

internal readonly struct ChainGroup
{
    public readonly int Index;
    public readonly Transformation Chain;
    public readonly List<Point2> Members;

    public ChainGroup(int index, List<Point2> members)
    {
        Index = index;
        Members = members;
        Chain = Transformation.FromPoints(members);
    }

    /// <summary>
    /// This constructor runs the first one before its own body, so FromPoints still runs, and then
    /// Chain is replaced by the given value.
    /// </summary>
    public ChainGroup(int index, List<Point2> members, Transformation chain) : this(index, members)
    {
        Chain = chain;
    }
}
