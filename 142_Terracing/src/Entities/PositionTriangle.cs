namespace Terracing.Entities
{
    /// <summary>
    /// Where a mesh triangle lies against the height band of a slice.
    /// </summary>
    enum PositionTriangle
    {
        OutsideBoundingBox,
        InsideBoundingBox,
        IntersectsWithBoundingBox,
    }
}
