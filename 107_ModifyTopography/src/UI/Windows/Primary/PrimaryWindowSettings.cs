/*
 * Shared colour brushes for the primary window's highlighted and default states, plus an
 * AllowClosingWindow flag that starts true. All are public static fields, so any code can replace
 * them.
 */
using System.Windows.Media;

namespace ModifyTopography.UI.Windows.Primary
{
    static class PrimaryWindowSettings
    {
        public static SolidColorBrush HighlightBackgroundColor = new(Color.FromRgb(177, 210, 241));
        public static SolidColorBrush HighlightBorderColor = new(Color.FromRgb(60, 127, 177));
        public static SolidColorBrush HighlightMenuItemsBackgroundColor = new(Color.FromRgb(195, 224, 238));
        public static SolidColorBrush HighlightMenuItemsBorderColor = new(Color.FromRgb(2, 97, 191));
        public static SolidColorBrush DefaultBackgroundColor = new(Color.FromRgb(245, 245, 245));

        public static bool AllowClosingWindow = true;
    }
}
