using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;

internal interface ITriangleAdjacency
{
    /// <summary>
    /// Checks whether two triangles are adjacent.
    /// </summary>
    bool AreAdjacent(ITriangle first, ITriangle second);
}
