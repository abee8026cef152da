namespace InsertCivilData
{
    /// <summary>
    /// Attribute names of the alignment XML that the spiral manager reads (LandXML's Spiral element).
    /// </summary>
    internal static class JSONStrings
    {
        public const string SpiralType = "spiType";
    }
}
