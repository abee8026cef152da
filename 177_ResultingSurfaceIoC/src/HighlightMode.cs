namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
/// <summary>
/// Unhighlight is 0, which makes it the default value.
/// </summary>
internal enum HighlightMode
{
    Unhighlight = 0,
    HighlightNew = 1,
    Invert = 2,
    AddToHighlighted = 3,
}
