/*
 * Describes a triangle candidate: its source, a weight, and for each of three corners a size, an
 * anchor (-1 by default) and a flag, plus extra ints. ToString prints the degenerate marker, the
 * adjusted sizes and each corner's anchor and flag.
 */
using System.Collections.Generic;
using System.Linq;

internal readonly partial struct TriangleCandidate
{
    /// <summary>
    /// Give the cyclic neighbour of corner i: NextIndex[2] is 0 and PrevIndex[0] is 2.
    /// </summary>
    public static readonly int[] NextIndex = { 1, 2, 0 };
    public static readonly int[] PrevIndex = { 2, 0, 1 };

    public readonly TriangleSource Source;
    public readonly double Weight;
    public readonly int[] Sizes;
    public readonly int[] Anchors;
    public readonly bool[] Flags;
    public readonly List<int> Extras;
    public readonly bool IsDegenerate;

    public TriangleCandidate(TriangleSource source, double weight, int size0, int size1, int size2,
        int anchor0 = -1, int anchor1 = -1, int anchor2 = -1,
        bool flag0 = false, bool flag1 = false, bool flag2 = false,
        IEnumerable<int>? extras = null)
    {
        Source = source;
        Weight = weight;
        // The candidate is degenerate when any size is below 3; for example, sizes 3, 2, 5 give
        // true.
        IsDegenerate = size0 < 3 || size1 < 3 || size2 < 3;
        Sizes = new[] { size0, size1, size2 };
        Anchors = new[] { anchor0, anchor1, anchor2 };
        Flags = new[] { flag0, flag1, flag2 };
        // The extras are copied into a new list, and null gives an empty list.
        Extras = extras != null ? new List<int>(extras) : new List<int>();
    }

    public override string ToString()
    {
        var corners = string.Empty;
        for (var i = 0; i < 3; i++)
        {
            corners = corners + Anchors[i].ToString() + StringTable.Get(-1649596040) + Flags[i].ToString()
                      + (i != 2 ? StringTable.Get(-1649594632) : string.Empty);
        }

        return $"{(IsDegenerate ? StringTable.Get(-1649594655) : string.Empty)}{StringTable.Get(-1649596040)}"
               + $"{string.Join(StringTable.Get(-1649590404), Sizes.Select(AdjustSize))}{StringTable.Get(-1649594672)}"
               + $"{corners}{StringTable.Get(-1649594663)}";
    }
}
