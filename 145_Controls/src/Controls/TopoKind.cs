/*
 * Four topo kinds valued 0 to 3, with Invalid at 2 and Triangulation at 3.
 */
namespace Controls;

internal enum TopoKind
{
    TopographySurface = 0,
    Toposolid = 1,
    Invalid = 2,
    Triangulation = 3,
}
