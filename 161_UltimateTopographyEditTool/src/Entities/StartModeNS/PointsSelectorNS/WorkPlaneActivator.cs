namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS
{
    /// <summary>
    /// The elevation at which the point selector activates its work plane, as the points adder
    /// activates it (0).
    /// </summary>
    internal static class WorkPlaneActivator
    {
        public const double StandartActivationParameter = 0;
    }
}
