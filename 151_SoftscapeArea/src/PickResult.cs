namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using System;

// ReSharper disable ArrangeTypeModifiers
// ReSharper disable ArrangeTypeMemberModifiers
// ReSharper disable BuiltInTypeReferenceStyle
// ReSharper disable InconsistentNaming
// ReSharper disable MoveLocalFunctionAfterJumpStatement
sealed class PickResult
{
    /// <summary>
    /// Plain holder for one picked boundary: an identifier, its curve and an index, all settable
    /// after construction with no checks.
    /// </summary>
    private Guid id;

    private Curve curve;

    /// <summary>
    /// Returned by GetIndex; nothing here limits its range.
    /// </summary>
    private int colorIdx;

    public PickResult() { }

    public Guid GetIdentifier()
    {
        return id;
    }

    public void SetIdentifier(Guid value)
    {
        id = value;
    }

    public Curve GetBoundaryCurve()
    {
        return curve;
    }

    public void SetBoundaryCurve(Curve value)
    {
        curve = value;
    }

    public int GetIndex()
    {
        return colorIdx;
    }

    public void SetIndex(int value)
    {
        colorIdx = value;
    }
}
