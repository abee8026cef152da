using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IToposolidUpdater
{
    void UpdateGeometry(Toposolid p0);
    void UpdateGeometry(Floor p0);
    /// <summary>
    /// Only this overload returns a value; the point overload gives back a point.
    /// </summary>
    XYZ UpdateGeometry(XYZ p0);
    void UpdateGeometry(SegmentItem p0);
    void UpdateGeometry(CurveLoop p0);
    /// <summary>
    /// The one method here named for vertices rather than geometry.
    /// </summary>
    void UpdateVertices(IList<XYZ> p0);
    void UpdateGeometry(IList<Curve> p0);
}
