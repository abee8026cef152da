namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The tool's message texts (the texts as 043's copy of EnvPoint gives them).
/// </summary>
internal static class Resources
{
    internal static string EnvPointInvalidIndex => "bad index of EnvPoint";
}
