namespace TreeAreaOutline
{
    /// <summary>
    /// The markers the window's texts carry for LocalizedTextConverter: a list of file entries, or
    /// a text shown upper-cased.
    /// </summary>
    internal static class Separator
    {
        internal const string HapticSeparator = "<separator>";
        internal const string DotSeparator = "<marker>";
    }
}
