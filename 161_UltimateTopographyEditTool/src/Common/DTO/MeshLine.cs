/*
 * Pairs a Revit curve with the indices of its two end points and treats two lines as equal
 * whatever their direction.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Common.DTO;

/// <summary>
/// Line. composed from 2 <see cref="MeshPoint"/>.
/// </summary>
internal class MeshLine
{
    public Curve Curve { get; }
    public uint FirstIndex { get; }
    public uint SecondIndex { get; }

    public MeshLine(Curve curve, uint firstIndex, uint secondIndex)
    {
        Curve = curve;
        FirstIndex = firstIndex;
        SecondIndex = secondIndex;
    }

    public override bool Equals(object obj)
    {
        if (obj is not MeshLine line)
            return false;

        return FirstIndex.Equals(line.FirstIndex) && SecondIndex.Equals(line.SecondIndex)
               || FirstIndex.Equals(line.SecondIndex) && SecondIndex.Equals(line.FirstIndex);
    }

    public override int GetHashCode()
    {
        // The product does not depend on index order, so swapped indices give the same hash, as
        // Equals requires; for example (2,5) and (5,2) both hash to 10.
        return (int)(FirstIndex * SecondIndex);
    }
}
