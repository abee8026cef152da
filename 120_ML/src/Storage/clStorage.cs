using ML;
using ML.Entities.IsogypsumNotes;

namespace Storage
{
    /// <summary>
    /// The elevation bases that are not levels, as the options bar lists them: the model's zero, the
    /// project base point and the survey point, under the ids the ribbon and the elevation notes read;
    /// the names are in the user's language, each name standing for itself.
    /// </summary>
    public static class clStorage
    {
        public static string modelName => LoadTexst.Instance.GetLangValue(nameof(modelName));

        public const string modelId = KnownNamesRu_.Слой;

        public static string txtNoteName => LoadTexst.Instance.GetLangValue(nameof(txtNoteName));

        public const string txtNoteId = OriginNames.ProjectBasePoint;

        public static string specificPointName => LoadTexst.Instance.GetLangValue(nameof(specificPointName));

        public const string specificPointId = OriginNames.SurveyPoint;
    }
}
