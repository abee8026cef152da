namespace InsertCivilData.Common
{
    /// <summary>
    /// Names read off the civil files' nodes: a component's Name and Closed flag, the alignment a
    /// road names (the road node's AlignmentName, as Roadway reads it), and the Superelevation and
    /// Station levels of an alignment's cross-section list.
    /// </summary>
    internal static class LandXmlAttributeNames
    {
        public const string Name = "Name";
        public const string Closed = "Closed";
        public const string Alignment = "AlignmentName";
        public const string Superelevation = "Superelevation";
        public const string Station = "Station";
    }
}
