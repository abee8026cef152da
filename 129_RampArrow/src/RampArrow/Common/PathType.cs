namespace RampArrow.Common
{
    /// <summary>
    /// Plan shape used for a slope arrow's path between its start and end points.
    /// </summary>
    public enum PathType
    {
        /// <summary>
        /// Line is visible in plan
        /// </summary>
        StraightLine,
        /// <summary>
        /// Line is visible in plan, Center of the arc is placed in the middle of the start and end points
        /// </summary>
        ArcWithMidPointCenter,
        /// <summary>
        /// Line is visible in plan. 
        /// Center of the arc is placed in the intersection point of perpendiculars raised to the center of the start and end points.
        /// The perpendiculars are raised to the centers of the start and end points.   
        /// </summary>
        ArcWithIntersectionPointCenter
    }
}
