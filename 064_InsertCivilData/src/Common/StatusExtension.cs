/*
 * Provides display helpers for Status: a localized label from the multi-language manager, a
 * validity check and a text brush for lists. Complete and Incomplete count as valid, while Deleted
 * and UnLoaded do not. Only UnLoaded is drawn in gray; every other status, including Deleted, is
 * drawn in black.
 */
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;
using System.Windows.Media;

namespace InsertCivilData.Common
{
    internal static class StatusExtension
    {
        public static string GetString( this Status status )
        {
            // Resolved before the switch, so even unknown statuses need the container to be set
            // up.
            var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
            switch ( status )
            {
                case Status.Complete:
                    return multiLangManager.GetValue( MultiLangKey.StatusComplete );

                case Status.Incomplete:
                    return multiLangManager.GetValue( MultiLangKey.StatusIncomplete );

                case Status.Deleted:
                    return multiLangManager.GetValue( MultiLangKey.StatusDeleted );

                case Status.UnLoaded:
                    return multiLangManager.GetValue( MultiLangKey.StatusUnloaded );

                default:
                    // Unknown statuses yield an empty label instead of throwing.
                    return string.Empty;
            }
        }

        public static bool IsValid( this Status status )
        {
            switch ( status )
            {
                case Status.Complete:
                    return true;

                case Status.Incomplete:
                    return true;

                case Status.Deleted:
                    return false;

                case Status.UnLoaded:
                    return false;

                default:
                    // Any status not listed above is treated as invalid.
                    return false;
            }
        }

        public static SolidColorBrush GetBrush(this Status status)
        {
            if (status == Status.UnLoaded)
            {
                return Brushes.Gray;
            }

            return Brushes.Black;
        }
    }
}
