/*
 * Maps a GroupKind to its localized group label, resolving an ILocalizer from the IoC container on
 * every call and asking it for the key that belongs to that kind. Type and Other are the only
 * handled values; anything else throws ArgumentOutOfRangeException carrying the offending value.
 */
using FloorToToposolidConverter.Entities.MultilangManagerNS;
using FloorToToposolidConverter.IoC;
using System;

internal static class GroupNames
{
    public static string GetGroupName(this GroupKind familyTypeShortName)
    {
        switch (familyTypeShortName)
        {
            case GroupKind.Type:
                {
                    ILocalizer multilangManager = IoCContainer.MainResolve<ILocalizer>();
                    string groupName = multilangManager.Translate2(MultiLangKey.GroupNameToposolidType);
                    return groupName;
                }
            case GroupKind.Other:
                {
                    ILocalizer multilangManager = IoCContainer.MainResolve<ILocalizer>();
                    string groupName = multilangManager.Translate2(MultiLangKey.GroupNameOtherType);
                    return groupName;
                }
            default:
                {
                    throw new ArgumentOutOfRangeException(nameof(familyTypeShortName), familyTypeShortName, null);
                }
        }
    }

}
