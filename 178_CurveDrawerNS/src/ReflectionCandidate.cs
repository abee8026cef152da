/*
 * Abstract base for candidates that carry a geometry object, a measure and an index. Subclasses
 * set these values through protected setters, and any caller can read them. Subclasses also supply
 * ProjectPoint and GetCurves.
 */
using CurveDrawerNS.Utils;
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal abstract class ReflectionCandidate
{
    /// <summary>
    /// The three backing fields are hidden from the debugger's variable views, so the values are
    /// inspected through the getters.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private GeometryObject _geometry;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private double _measure;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int _index;

    public abstract XYZ ProjectPoint(XYZ p0);

    public abstract IList<Curve> GetCurves();

    protected ReflectionCandidate() { }

    public GeometryObject GetGeometry() => _geometry;

    protected void SetGeometry(GeometryObject v) => _geometry = v;

    public double GetMeasure() => _measure;

    protected void SetMeasure(double measure) => _measure = measure;

    public int GetIndex() => _index;

    protected void SetIndex(int index) => _index = index;
}
