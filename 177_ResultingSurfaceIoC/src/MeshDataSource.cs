namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The container's mesh data source (registered for IMeshDataSource); nothing asks it for a member.
/// </summary>
internal sealed class MeshDataSource : IMeshDataSource
{
}
