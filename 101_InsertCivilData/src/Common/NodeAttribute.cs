namespace InsertCivilData.Common
{
    /// <summary>
    /// Attribute names of the civil XML's profile point nodes (the fillet lengths that 059's LineFilletMaster reads
    /// under the same names).
    /// </summary>
    internal static class NodeAttribute
    {
        public const string Length = "length";
        public const string InLength = "length_in";
        public const string OutLength = "length_out";
    }
}
