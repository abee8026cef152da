/// <summary>
/// Collects instances of an element under a transform.
/// </summary>
internal interface IInstanceCollector
{
    System.Collections.Generic.IList<ElementSet2> CollectInstances(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.Element element, Autodesk.Revit.DB.Transform transform);
}
