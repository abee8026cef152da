using ML.Entities.IsogypsumNotes;

namespace ML.Utils
{
    /// <summary>
    /// What the model curve updater refers to: the schema whose "Guid" field ties an elevation note to
    /// its contour, and the updater's name.
    /// </summary>
    public static class ReferencedHelper
    {
        public const string TextNoteCompareGuid = SchemaGuids.IsogypsumElevation;

        public static string UpdaterApiName => LoadTexst.Instance.GetLangValue(nameof(UpdaterApiName));
    }
}
