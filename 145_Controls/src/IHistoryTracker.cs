using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IHistoryTracker
{
    void TrackHistory(Document p0);
    /// <summary>
    /// Takes two anchors, an anchor list and curves.
    /// </summary>
    void TrackHistory(CurveAnchor p0, CurveAnchor p1, IList<CurveAnchor> p2, IList<Curve> p3);
    void TrackHistory();
    void ClearHistory();
}
