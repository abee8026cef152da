namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
    /// <summary>
    /// Mutable X, Y, Z holder. Fields start at 0.
    /// </summary>
    internal sealed class PointData
    {
        public double X;

        public double Y;

        public double Z;
    }
