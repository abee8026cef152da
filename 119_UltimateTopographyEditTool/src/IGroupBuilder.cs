/// <summary>
/// Partitions triangles into groups, one list per group.
/// </summary>
internal interface IGroupBuilder
{
    System.Collections.Generic.IList<System.Collections.Generic.List<MeshTriangleInfo>> BuildGroups(System.Collections.Generic.IList<MeshTriangleInfo> triangles);
}
