/*
 * Declares a segment-editing contract of thirteen EditSegments and two CheckSegments overloads,
 * chosen at compile time by argument type: topo wrappers, curve anchor lists, points, curves,
 * lines, a number or a topo kind.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ISegmentEditor
{
    void EditSegments(UIApplication p0, ITopoElementWrapper p1);
    void EditSegments(IList<CurveAnchor> p0, IList<double> p1);
    void EditSegments(IList<CurveAnchor> p0, double p1);
    bool EditSegments(XYZ p0);
    bool EditSegments(IList<CurveAnchor> p0, XYZ p1);
    void EditSegments(IList<CurveAnchor> p0);
    void CheckSegments(IList<CurveAnchor> p0);
    /// <summary>
    /// Five of the fifteen overloads, this one included, return a bool; the other ten return
    /// nothing.
    /// </summary>
    bool CheckSegments(XYZ p0);
    void EditSegments(ITopoElementWrapper p0);
    void EditSegments(int p0, Controls.TopoKind p1);
    bool EditSegments(IList<Curve> p0, bool p1);
    bool EditSegments(Curve p0);
    void EditSegments(IList<Line> p0);
    void EditSegments(double p0);
    void EditSegments(Controls.TopoKind p0);
}
