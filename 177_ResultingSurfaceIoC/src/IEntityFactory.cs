using Autodesk.Revit.DB;

internal interface IEntityFactory
{
    /// <summary>
    /// Creates a planar face from a name and an element id.
    /// </summary>
    PlanarFace CreateEntity(Document document, string name, ElementId elementId);
}
