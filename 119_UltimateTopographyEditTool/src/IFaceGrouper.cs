namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Partitions faces into groups, one list per group.
/// </summary>
internal interface IFaceGrouper
{
    System.Collections.Generic.IList<System.Collections.Generic.List<Autodesk.Revit.DB.Face>> GroupFaces(System.Collections.Generic.IList<Autodesk.Revit.DB.Face> faces);
}
