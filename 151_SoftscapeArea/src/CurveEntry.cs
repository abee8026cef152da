namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using Autodesk.Revit.DB;

/// <summary>
/// Holds one boundary curve with its identifier and its order in the sequence.
/// </summary>
internal sealed class CurveEntry
{
    private Guid identifier;

    private int order;

    private Curve boundaryCurve;

    public Guid GetIdentifier()
    {
        return identifier;
    }

    public void Identifier2(Guid value)
    {
        identifier = value;
    }

    public int GetOrder()
    {
        return order;
    }

    public void Order2(int value)
    {
        order = value;
    }

    public Curve GetBoundaryCurve()
    {
        return boundaryCurve;
    }

    public void BoundaryCurve2(Curve value)
    {
        boundaryCurve = value;
    }
}
