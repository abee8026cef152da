/*
 * Turns each filter-window category into its display name in the current language.
 */
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

using System;

namespace UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

internal static class FilterWindowCategoriesExtensions
{
    public static string GetName(this FilterWindowCategories category)
    {
        // The language manager is resolved from the main container on every call, not cached.
        IMultiLangManager lang = IoCContainer.ResolveMain<IMultiLangManager>();
        // Each known category maps to one localization key; any other value throws
        // ArgumentOutOfRangeException.
        return category switch
        {
            FilterWindowCategories.InternalPoints => lang.GetValue(MultiLangKey.GROUP_OF_POINTS),
            FilterWindowCategories.BorderPoints => lang.GetValue(MultiLangKey.BORDER_POINTS),
            FilterWindowCategories.SplitLines => lang.GetValue(MultiLangKey.SPLIT_LINES),
            _ => throw new ArgumentOutOfRangeException(nameof(category), category, null),
        };
    }
}
