/*
 * EdgeKey identifies an edge by its two endpoint indexes, ignoring direction and the curve it
 * carries.
 */
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class EdgeKey
{
    private readonly Curve _curve;
    private readonly uint _start;
    private readonly uint _end;

    public EdgeKey(Curve curve, uint start, uint end)
    {
        _curve = curve;
        _start = start;
        _end = end;
    }

    public Curve GetCurve()
    {
        return _curve;
    }

    public uint GetStart()
    {
        return _start;
    }

    public uint GetEnd()
    {
        return _end;
    }

    public override bool Equals(object obj)
    {
        var other = obj as EdgeKey;
        if (other == null)
        {
            return false;
        }
        // Equality ignores the curve, and treats (3, 5) and (5, 3) as the same edge.
        if (GetStart().Equals(other.GetStart()) && GetEnd().Equals(other.GetEnd()))
        {
            return true;
        }
        return GetStart().Equals(other.GetEnd()) && GetEnd().Equals(other.GetStart());
    }

    public override int GetHashCode()
    {
        // The product does not depend on order, so keys that are equal either way share a hash.
        // For example, (3, 5) and (5, 3) both give 15.
        return (int)(GetStart() * GetEnd());
    }
}
