    /// <summary>
    /// Mutable X, Y, Z holder. Fields start at 0.
    /// </summary>
    internal sealed class PointData
    {
        public double X;

        public double Y;

        public double Z;
    }
