namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
/// <summary>
/// Static holder with no members.
/// </summary>
internal static class IteratorHolder
{
}
