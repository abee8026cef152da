namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Partitions triangles into groups, one list per group.
/// </summary>
internal interface IGroupBuilder
{
    System.Collections.Generic.IList<System.Collections.Generic.List<MeshTriangleInfo>> BuildGroups(System.Collections.Generic.IList<MeshTriangleInfo> triangles);
}
