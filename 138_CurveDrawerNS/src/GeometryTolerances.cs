/// <summary>
/// Holds a shared Epsilon tolerance as a public static field that any code can reassign.
/// </summary>
internal static class GeometryTolerances
    {
        public static double Epsilon = 0.0026;
    }
