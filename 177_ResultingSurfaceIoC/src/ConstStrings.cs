namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The tool's fixed texts (their text stands in no part: each gives its key as text).
/// </summary>
internal static class ConstStrings
{
    public const string HIGHLIGHT_CONST = nameof(HIGHLIGHT_CONST);
}
