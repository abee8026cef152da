namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Transforms points in a document context.
/// </summary>
internal interface IPointTransformer
{
    System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> TransformPoints(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points);
}
