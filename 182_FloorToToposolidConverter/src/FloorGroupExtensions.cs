/*
 * Maps a FloorGroupKind to its display label: SpecificLevel gets an empty string and AsFloor gets
 * the localized preserve-level group name. Any other value throws ArgumentOutOfRangeException.
 */
using FloorToToposolidConverter.Entities.MultilangManagerNS;
using FloorToToposolidConverter.IoC;
using System;

internal static class FloorGroupExtensions
{
    public static string ToUi(this FloorGroupKind baseLevel)
    {
        switch (baseLevel)
        {
            case FloorGroupKind.SpecificLevel:
                return string.Empty;
            case FloorGroupKind.AsFloor:
                return IoCContainer.MainResolve<ILocalizer>().Translate2(MultiLangKey.GroupNamePreserveLevel);
            default:
                throw new ArgumentOutOfRangeException(nameof(baseLevel), baseLevel, null);
        }
    }
}
