namespace ResultingSurfaceIoC;

/// <summary>
/// The turning sense of a closed loop in plan.
/// </summary>
internal enum WindingOrder
{
    Clockwise,
    CounterClockwise
}
