namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Generates one mesh from curves.
/// </summary>
internal interface IMeshGenerator
{
    Autodesk.Revit.DB.Mesh GenerateMesh(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves);
}
