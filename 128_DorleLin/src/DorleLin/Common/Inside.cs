namespace DorleLin.Common
{
    public partial class PointInPolygon
    {
        /// <summary>
        /// Where a ray from a point leaves it: inside the loop, outside it, or along its boundary
        /// (the ray then decides nothing).
        /// </summary>
        private enum Inside
        {
            Yes,
            No,
            Boundary
        }
    }
}
