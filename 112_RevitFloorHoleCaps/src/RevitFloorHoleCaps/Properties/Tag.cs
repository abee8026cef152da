namespace RevitFloorHoleCaps.Properties
{
    /// <summary>
    /// The tool's fixed captions, named by their text.
    /// </summary>
    internal static class Tag
    {
        internal static string Doing_a_little___ => "Doing a little...";
    }
}
