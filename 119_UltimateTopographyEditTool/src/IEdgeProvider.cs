/// <summary>
/// Gets the edges of a host object.
/// </summary>
internal interface IEdgeProvider
{
    System.Collections.Generic.IList<Autodesk.Revit.DB.Edge> GetEdges(Autodesk.Revit.DB.HostObject hostObject);
}
