/*
 * Maps a LevelGroupKind to a localized group header: Level gives the levels name and Other gives
 * the others name, each resolving the localizer from the container on every call. Any other value
 * throws ArgumentOutOfRangeException.
 */
using FloorToToposolidConverter.Entities.MultilangManagerNS;
using FloorToToposolidConverter.IoC;
using System;

internal static class LevelGroupExtensions
{
    public static string ToUi(this LevelGroupKind levelGroup)
    {
        switch (levelGroup)
        {
            case LevelGroupKind.Level:
                return IoCContainer.MainResolve<ILocalizer>().Translate2(MultiLangKey.GroupNameLevels);
            case LevelGroupKind.Other:
                return IoCContainer.MainResolve<ILocalizer>().Translate2(MultiLangKey.GroupNameOthers);
            default:
                throw new ArgumentOutOfRangeException(nameof(levelGroup), levelGroup, null);
        }
    }
}
