/*
 * Mesh edge pairing a Revit curve with the two vertex indices it joins; equality ignores the curve
 * and the direction.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Common.DTO;

internal class MeshLine
{
    public MeshLine(Curve curve, uint firstIndex, uint secondIndex)
    {
        Curve = curve;
        FirstIndex = firstIndex;
        SecondIndex = secondIndex;
    }

    public Curve Curve { get; }
    public uint FirstIndex { get; }
    public uint SecondIndex { get; }

    public override bool Equals(object obj)
    {
        if (obj is not MeshLine other)
        {
            return false;
        }

        // Index pairs match in either order, so (3, 7) equals (7, 3).
        if (FirstIndex.Equals(other.FirstIndex) && SecondIndex.Equals(other.SecondIndex) ||
            FirstIndex.Equals(other.SecondIndex) && SecondIndex.Equals(other.FirstIndex))
        {
            return true;
        }

        return false;
    }

    public override int GetHashCode()
    {
        // The product is symmetric, so swapped pairs hash alike and stay consistent with Equals.
        return (int)(FirstIndex * SecondIndex);
    }
}
