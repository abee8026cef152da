namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The source of mesh data that the container registers (MeshDataSource); no class of the tool calls a member of it.
/// </summary>
internal interface IMeshDataSource
{
}
