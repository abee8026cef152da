using Autodesk.Revit.DB;

namespace ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan
{
    public static class SettingsProvider
    {
        /// <summary>
        /// The host's medium lines category, whose graphics style draws the sketch of a cut line.
        /// </summary>
        public static string MediumLineStyleId => ((int)BuiltInCategory.OST_CurvesMediumLines).ToString();
    }
}
