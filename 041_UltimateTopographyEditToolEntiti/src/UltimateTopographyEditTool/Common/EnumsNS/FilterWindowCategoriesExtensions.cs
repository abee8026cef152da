/*
 * Maps each filter-window category to its localized display name, looked up through the
 * multi-language manager.
 */
using System;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Common.EnumsNS;

internal static class FilterWindowCategoriesExtensions
{
    public static string GetName(this FilterWindowCategories category)
    {
        // The manager is resolved from the container on every call, so the container must be set
        // up first.
        var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
        // Any category other than the three listed throws ArgumentOutOfRangeException.
        return category switch
        {
            FilterWindowCategories.InternalPoints => multiLangManager.GetValue(MultiLangKey.InternalPoints),
            FilterWindowCategories.BorderPoints => multiLangManager.GetValue(MultiLangKey.BorderPoints),
            FilterWindowCategories.SplitLines => multiLangManager.GetValue(MultiLangKey.SplitLines),
            _ => throw new ArgumentOutOfRangeException(nameof(category), category, null)
        };
    }
}
