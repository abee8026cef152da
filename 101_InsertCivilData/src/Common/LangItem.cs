namespace InsertCivilData.Common
{
    /// <summary>
    /// The tool's hidden texts (transaction names, dialog titles): their table is not shipped, so
    /// each comes back as its key.
    /// </summary>
    internal static class LangItem
    {
        public static string Transh => nameof(Transh);
    }
}
