using Autodesk.Revit.DB;

namespace ConnectorAdvanced
{
    /// <summary>
    /// The maker's unit helpers that no part holds: the members its callers use only.
    /// </summary>
    public static class CAStatic
    {
        /// <summary>
        /// The rounding step of lengths in the given units (the accuracy of their length format).
        /// </summary>
        public static double GetFormatOptionsAccuracyForLength(Document doc, Units units) =>
            (units ?? doc.GetUnits()).GetFormatOptions(SpecTypeId.Length).Accuracy;
    }
}
