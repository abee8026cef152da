namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Point tool: Activate before use and Deactivate after; it handles points, curves and elements and
/// keeps its own undo and redo.
/// </summary>
internal interface IPointTool
{
    void Activate(Autodesk.Revit.UI.UIApplication uiApplication);
    void HandlePoint(Autodesk.Revit.DB.XYZ point, UltimateTopographyEditTool.Common.EnumsNS.SplitLineDrawMode curveKinds);
    void Deactivate();
    void HandlePlanarPoint(IProfilePoint point);
    void HandleCurve(Autodesk.Revit.DB.Curve curve);
    void ClearPoints();
    bool HandleElement(Autodesk.Revit.DB.Element element);
    void Undo();
    void Redo();
}
