/*
 * Maps an ElementGroupKind to its group name: SpecificType gets an empty name, AsFloor gets a
 * localized text from the container's ILocalizer, and any other value throws
 * ArgumentOutOfRangeException.
 */
using System;
using FloorToToposolidConverter.Entities.MultilangManagerNS;
using FloorToToposolidConverter.IoC;
internal static class GroupNameExtensions
{
    public static string GetGroupName(this ElementGroupKind fof)
    {
        switch (fof)
        {
            case ElementGroupKind.SpecificType:
                return string.Empty;
            case ElementGroupKind.AsFloor:
                return IoCContainer.MainResolve<ILocalizer>()
                    .Translate2(MultiLangKey.GroupNameFindOrCreateSimilarType);
            default:
                throw new ArgumentOutOfRangeException(nameof(fof), fof, null);
        }
    }
}
