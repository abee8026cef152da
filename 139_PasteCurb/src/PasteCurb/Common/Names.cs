namespace PasteCurb.Common
{
    /// <summary>
    /// Names the tool gives to what it creates in a document.
    /// </summary>
    public static class Names
    {
        /// <summary>
        /// The Lines subcategory and line style of the highlighted curb curves.
        /// </summary>
        public static string LineStyleNameV1 => "PasteCurb";
    }
}
