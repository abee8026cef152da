namespace EnvTopo.Tools
{
    /// <summary>
    /// The turning sense of a closed loop in plan.
    /// </summary>
    public enum Rotation
    {
        Clockwise,
        CounterClockwise
    }
}
