namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The order in which the surface steps try their registered strategies (the container's named registrations):
/// the main one first, then the fallback.
/// </summary>
internal enum Priority
{
    Main,
    Fallback
}
