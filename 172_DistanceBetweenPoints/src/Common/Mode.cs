namespace DistanceBetweenPoints.Common
{
    /// <summary>
    /// Distance measures a single pair of points; Chain adds each segment to a running total.
    /// </summary>
    public enum Mode
    {
        Distance,
        Chain
    }
}
