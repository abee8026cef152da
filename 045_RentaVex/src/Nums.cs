namespace RentaVex
{
    /// <summary>
    /// Numbers of the arc fitting: the precision of plan coordinates, two, and the radius above
    /// which a run counts as straight.
    /// </summary>
    internal static class Nums
    {
        public const double maxRadius = 1.0e5;
        public const double psm = 1.0e-6;
        public const double two = 2.0;
    }
}
