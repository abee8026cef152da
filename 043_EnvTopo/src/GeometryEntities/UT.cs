namespace EnvTopo.GeometryEntities
{
    /// <summary>
    /// Tolerances by power of ten: Tol_N is 1e-N.
    /// </summary>
    public static class UT
    {
        public const double Tol_0 = 1e-0;
        public const double Tol_2 = 1e-2;
        public const double Tol_6 = 1e-6;
        public const double Tol_8 = 1e-8;
    }
}
