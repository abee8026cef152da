namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Initialize comes before geometry is fetched.
/// </summary>
internal interface IGeometryProvider
{
    void Initialize(Autodesk.Revit.UI.UIApplication uiApplication);
    System.Collections.Generic.IList<Autodesk.Revit.DB.GeometryObject> GetGeometry(Autodesk.Revit.DB.Reference reference, Autodesk.Revit.DB.ElementId elementId);
}
