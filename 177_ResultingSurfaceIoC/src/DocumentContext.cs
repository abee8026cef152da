namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Whether an element's faces make the surface (the chosen surface: its top faces) or are cut out of it (the others:
/// their bottom faces).
/// </summary>
internal enum DocumentContext
{
    NotExcluding,
    ExcludingByPlanner
}
