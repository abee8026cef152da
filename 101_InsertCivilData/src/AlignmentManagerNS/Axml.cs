namespace InsertCivilData.AlignmentManagerNS
{
    /// <summary>
    /// Names of the LandXML nodes alignments are read from: the Alignments group under the root and each Alignment in
    /// it (the names 101's XmlLinkFileFactory reads the same nodes by).
    /// </summary>
    internal static class Axml
    {
        public const string RoadWayKey = "Alignments";
        public const string AlignmentKey = "Alignment";
    }
}
