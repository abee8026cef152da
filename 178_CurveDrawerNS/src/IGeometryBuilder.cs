using HelixToolkit.Wpf.SharpDX;
using System.Linq;
using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Builds preview geometry from curves.
/// </summary>
internal interface IGeometryBuilder
{
    /// <summary>
    /// Returns SharpDX preview geometry; size sets the line or tube width.
    /// </summary>
    HelixToolkit.Wpf.SharpDX.Geometry3D BuildGeometry(IList<Curve> curves, GeometryKind geometryKind, double size);
    /// <summary>
    /// Returns curves for one input curve in the given kind.
    /// </summary>
    IList<Curve> BuildGeometry(Curve curve, GeometryKind geometryKind, double size);

    Geometry3D BuildSplineGeometry(IList<Curve> curves, double offset);
}
