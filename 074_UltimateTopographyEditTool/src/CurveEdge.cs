/*
 * Pairs a curve with two vertex indices, and treats two edges as equal when their index pairs
 * match in either order, whatever their curves.
 */
using Autodesk.Revit.DB;
using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CurveEdge
{
    private readonly Curve _curve;
    private readonly uint _index0, _index1;

    public CurveEdge(Curve curve, uint index0, uint index1)
    {
        _curve = curve;
        _index0 = index0;
        _index1 = index1;
    }

    public Curve GetCurve()
    {
        return _curve;
    }

    public uint GetStartIndex()
    {
        return _index0;
    }

    public uint GetEndIndex()
    {
        return _index1;
    }      

    public override bool Equals(object obj)
    {
        CurveEdge EdgeObj = obj as CurveEdge;

        if (EdgeObj == null)
        {
            return false;
        }

        // Falls back to a reversed match, so an edge from 3 to 5 equals one from 5 to 3.
        if (!GetStartIndex().Equals(EdgeObj.GetStartIndex()) || !GetEndIndex().Equals(EdgeObj.GetEndIndex()))
        {
            if (GetStartIndex().Equals(EdgeObj.GetEndIndex()))
            {
                return GetEndIndex().Equals(EdgeObj.GetStartIndex());
            }
            else
            {
                return false;
            }                    
        }

        return true;
    }

    public override int GetHashCode()
    {
        // The product ignores order, so reversed edges hash alike (3*5 = 15); any edge with index
        // 0 hashes to 0, and large products wrap when cast.
        return (int)(GetStartIndex() * GetEndIndex());
    }
}
