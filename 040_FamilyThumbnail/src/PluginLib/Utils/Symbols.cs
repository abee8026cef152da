namespace PluginLib.Utils
{
    /// <summary>
    /// The line breaks that messages and logs are put together with.
    /// </summary>
    public static class Symbols
    {
        public static readonly string LineBreak = System.Environment.NewLine;

        public static readonly string DoubleLineBreak = LineBreak + LineBreak;
    }
}
