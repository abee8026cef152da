/*
 * Gives the localized display name of a StationIntervalType through the multi-language manager;
 * values other than Whole and Intervals throw ArgumentOutOfRangeException.
 */
using System;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Common
{
    internal static class StationIntervalTypeExtensions
    {
        /// <summary>
        /// Вернуть наименование StationIntervalType
        /// </summary>
        internal static string GetName(this StationIntervalType type)
        {
            // The manager is resolved from the container on each call, before the switch, so even
            // an invalid value needs the container to be ready.
            var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();

            switch (type)
            {
                case StationIntervalType.Whole:
                    return multiLangManager.GetValue(MultiLangKey.StationIntervalTypeWhole);
                case StationIntervalType.Intervals:
                    return multiLangManager.GetValue(MultiLangKey.StationIntervalTypeIntervals);
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
