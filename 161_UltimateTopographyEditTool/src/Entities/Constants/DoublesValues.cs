namespace UltimateTopographyEditTool
{
    /// <summary>
    /// The distance under which two points of a split line count as one: 5 mm in feet, as 041's
    /// split line preview uses it.
    /// </summary>
    internal static class DoublesValues
    {
        public static double GetXYZOffest() => 5 / 304.8;
    }
}
