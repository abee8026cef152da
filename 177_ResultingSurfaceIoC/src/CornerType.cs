namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// How the outline turns at a corner: it goes straight on, or turns left or right.
/// </summary>
internal enum CornerType
{
    Straight,
    Left,
    Right
}
