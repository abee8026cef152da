namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Placement session: Begin, then place and move points, then finish or cancel.
/// </summary>
internal interface IPlacementTool
{
    void Begin(Autodesk.Revit.UI.UIDocument uiDocument);
    void PlacePoint(Autodesk.Revit.DB.XYZ point);
    void MovePoint(Autodesk.Revit.DB.XYZ point);
    void FinishPlacement();
    void CancelPlacement();
    bool PlaceElement(Autodesk.Revit.DB.Element element);
}
