/*
 * Gives each Status a display label, a validity flag and a text brush. Only Complete and
 * Incomplete count as valid, and only UnLoaded is drawn gray.
 */
using System.Windows.Media;

namespace InsertCivilData.Common;

internal static class StatusExtension
{
    public static string GetString(this Status status)
    {
        // A value without its own case gets an empty label instead of throwing.
        return status switch
        {
            Status.Complete => "Завершен",
            Status.Incomplete => "Не завершен",
            Status.Deleted => "Отсутствует",
            Status.UnLoaded => "Не размещен",
            _ => string.Empty
        };
    }

    public static bool IsValid(this Status status)
    {
        return status switch
        {
            Status.Complete => true,
            Status.Incomplete => true,
            Status.Deleted => false,
            Status.UnLoaded => false,
            _ => false
        };
    }

    public static SolidColorBrush GetBrush(this Status status)
    {
        return status != Status.UnLoaded ? 
            Brushes.Black : 
            Brushes.Gray;
    }
}
