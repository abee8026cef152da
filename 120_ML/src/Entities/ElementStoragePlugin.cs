using ML.Entities.IsogypsumNotes;

namespace ML.Entities
{
    /// <summary>
    /// Schemas the tools' element filters look for: the contours' identity, the elevation notes and the
    /// stored cross lines (RevitProjectCrossLineStorage).
    /// </summary>
    public static class ElementStoragePlugin
    {
        public const string SchemaGuid = SchemaGuids.IsogypsumElevationIsogypsumIdentity;

        public const string SchemaGuidELEVATION = SchemaGuids.IsogypsumElevation;

        public const string SchemaGuidCrosslines = "43B08925-102D-4072-ADC0-A3039876AF87";

        public const string SchemaGuidAdditionalCrosslines = "C7F2AA1F-9FAA-4001-9B52-9880F9E75B8A";
    }
}
