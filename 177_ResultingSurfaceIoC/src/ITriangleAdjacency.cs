using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal interface ITriangleAdjacency
{
    /// <summary>
    /// Checks whether two triangles are adjacent.
    /// </summary>
    bool AreAdjacent(ITriangle first, ITriangle second);
}
