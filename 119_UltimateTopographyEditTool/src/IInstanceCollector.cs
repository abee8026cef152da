namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Collects instances of an element under a transform.
/// </summary>
internal interface IInstanceCollector
{
    System.Collections.Generic.IList<ElementSet2> CollectInstances(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.Element element, Autodesk.Revit.DB.Transform transform);
}
