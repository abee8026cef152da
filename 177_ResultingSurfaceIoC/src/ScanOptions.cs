namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The state of the rectangle pick: idle, picking with a rectangle, or finding new elements.
/// </summary>
internal enum ScanOptions
{
    Idle,
    WithRectangle,
    FindNew
}
