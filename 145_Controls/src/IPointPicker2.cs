using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// PickPointsNear returns anchors; PickPoints runs an interactive pick on the UI document.
/// </summary>
internal interface IPointPicker2
{
    IList<CurveAnchor> PickPointsNear(XYZ point);

    void PickPoints(UIDocument uidoc);

    void ResetPicker();
}
