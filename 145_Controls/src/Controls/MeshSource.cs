/*
 * Two mesh sources: WholeFace is 0 and the default, SpecifyMesh is 1.
 */
namespace Controls;

internal enum MeshSource
{
    WholeFace = 0,
    SpecifyMesh = 1,
}
