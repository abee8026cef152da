namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Writes contour curves through a builder for one topography element.
/// </summary>
internal interface IContourWriter
{
    void WriteContours(Autodesk.Revit.DB.Document document, TopographyBuilder builder, ITopographyElement topography, System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves);
}
