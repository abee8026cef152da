/*
 * Extension methods that turn a Status into a localized label, a usability flag and a text brush.
 * The label comes from the multi-language manager, resolved on each call; the flag and the brush
 * come from fixed switches that need no container.
 */
using System.Windows.Media;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Common
{
    /// <summary>
    /// Расширение для типа <see cref="Status"/>
    /// </summary>
    internal static class StatusExtension
    {
        /// <summary>
        /// Вернуть наименование в графе в зависимости от типа <see cref="Status"/>
        /// </summary>
        public static string GetString(this Status status)
        {
            var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();

            switch (status)
            {
                case Status.Complete:
                    return multiLangManager.GetValue(MultiLangKey.StatusComplete);
                case Status.Incomplete:
                    return multiLangManager.GetValue(MultiLangKey.StatusIncomplete);
                case Status.Deleted:
                    return multiLangManager.GetValue(MultiLangKey.StatusDeleted);
                case Status.UnLoaded:
                    return multiLangManager.GetValue(MultiLangKey.StatusUnloaded);
                default:
                    // Unknown values give an empty label instead of throwing.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Вернуть значение, указывающее, можем ли мы использовать свойство, связанное с этим <see cref="Status"/> типом
        /// </summary>
        public static bool IsValid(this Status status)
        {
            // Complete and Incomplete are usable; Deleted, UnLoaded and any value not listed are
            // not.
            switch (status)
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
                    return false;
            }
        }

        /// <summary>
        /// Only UnLoaded is drawn gray; Deleted and every other status stay black, even though
        /// Deleted is not valid.
        /// </summary>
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
