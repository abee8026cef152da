using ML.Entities.IsogypsumNotes;

namespace ML.LGData.ExtendMethod.Abstracts
{
    public static class TextNoteUtils
    {
        /// <summary>
        /// The schema that marks a text note as an elevation note (RevitIsogypsumElevationTextNoteStorage).
        /// </summary>
        public static string GetSchemaGuid() => SchemaGuids.IsogypsumElevation;
    }
}
