using Autodesk.Revit.DB;

namespace ModifyTopography.Common.Settings
{
    /// <summary>
    /// The document the tool works on.
    /// </summary>
    internal static class GlobalSettings
    {
        public static Document Document;
    }
}
