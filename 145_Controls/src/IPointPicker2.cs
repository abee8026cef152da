using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// PickPointsNear returns anchors; PickPoints runs an interactive pick on the UI document.
/// </summary>
internal interface IPointPicker2
{
    IList<CurveAnchor> PickPointsNear(XYZ point);

    void PickPoints(UIDocument uidoc);

    void ResetPicker();
}
