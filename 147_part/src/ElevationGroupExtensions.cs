/*
 * Turns an elevation mode into its localized group label, which elevation options store as their
 * category so the list can group them.
 */
using Autodesk.Revit.DB;
using SnapSketchPlan.Entities.MultilangManagerNS;
using SnapSketchPlan.IoC;

internal static class ElevationGroupExtensions
{
    public static string GetTypeName(this ElevationMode missedElevationType)
    {
        var multilang = IoCContainer.ResolveMain<ILocalizationService>(); 

        switch (missedElevationType)
        {
            case ElevationMode.SnapPoint: return multilang.Translate2(MultiLangKey.GroupNameAbsolute);
            case ElevationMode.Level: return multilang.Translate2(MultiLangKey.GroupNameLevels);
        }

        // Any other mode gets an empty label instead of an exception.
        return string.Empty;
    }
}
