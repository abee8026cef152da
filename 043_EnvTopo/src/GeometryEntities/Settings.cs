namespace EnvTopo.GeometryEntities
{
    /// <summary>
    /// The mesh classes' tolerances: the spatial boxes' default padding and flatness, and the smallest distance
    /// between two mesh points (one instance, from the container).
    /// </summary>
    public class Settings
    {
        public const double DefaultTolerance = 0.001;

        public const bool IsTrue = true;

        public double MinDistanceBetweenPoints { get; set; } = DefaultTolerance;
    }
}
