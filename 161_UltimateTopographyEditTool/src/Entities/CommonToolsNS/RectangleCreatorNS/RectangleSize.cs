namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS
{
    /// <summary>
    /// Tolerances (half box sides, in feet) the rectangle creator pads points with.
    /// </summary>
    internal static class RectangleSize
    {
        /// <summary>
        /// The finest padding: points closer than this share a box.
        /// </summary>
        public const double Extra = 0.00005;
    }
}
