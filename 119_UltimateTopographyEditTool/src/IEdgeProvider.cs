namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Gets the edges of a host object.
/// </summary>
internal interface IEdgeProvider
{
    System.Collections.Generic.IList<Autodesk.Revit.DB.Edge> GetEdges(Autodesk.Revit.DB.HostObject hostObject);
}
