namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
/// <summary>
/// Undefined is 0, so a default value means no side has been chosen.
/// </summary>
internal enum Side
{
    Undefined = 0,
    Left = 1,
    Right = 2,
}
