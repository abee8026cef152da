namespace ResultingSurfaceIoC;

/// <summary>
/// Whether a line joins a chain as it is or reversed.
/// </summary>
internal enum Direction
{
    Straight,
    Reversed
}
