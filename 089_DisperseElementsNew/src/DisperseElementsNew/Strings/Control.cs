namespace DisperseElementsNew.Strings
{
    /// <summary>
    /// The tool's hidden strings (transaction names of the host search); the encrypted strings are not
    /// shipped, so each comes back as its key.
    /// </summary>
    internal static class Control
    {
        public static string string_33 => nameof(string_33);

        public static string string_46 => nameof(string_46);
    }
}
