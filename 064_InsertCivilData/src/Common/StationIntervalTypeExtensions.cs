/*
 * Returns the localized display name of a StationIntervalType, using the multi-language manager
 * resolved from the IoC container.
 */
using System;

using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Common
{
    internal static class StationIntervalTypeExtensions
    {
        internal static string GetName( this StationIntervalType type )
        {
            // The manager is resolved on every call, so the container must be set up before any
            // name is requested.
            var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
            switch ( type )
            {
                case StationIntervalType.Whole:
                    return multiLangManager.GetValue(MultiLangKey.StationIntervalTypeWhole);

                case StationIntervalType.Intervals:
                    return multiLangManager.GetValue(MultiLangKey.StationIntervalTypeIntervals);

                default:
                    // Unlisted enum values throw rather than returning a blank name.
                    throw new ArgumentOutOfRangeException( nameof(type), type, null );
            }
        }
    }
}
