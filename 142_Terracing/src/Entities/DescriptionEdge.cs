namespace Terracing.Entities
{
    /// <summary>
    /// How a slice segment came from a mesh triangle: a whole edge, an edge of a triangle wholly in
    /// the band, an edge cut once or twice by the band's planes, or the line joining a triangle's
    /// cut points on one plane.
    /// </summary>
    enum DescriptionEdge
    {
        FullEdge,
        AllEdgesInsideBoundingBox,
        SegmentEdgeOneIntersection,
        SegmentEdgeTwoIntersections,
        ConnectionLine,
    }
}
