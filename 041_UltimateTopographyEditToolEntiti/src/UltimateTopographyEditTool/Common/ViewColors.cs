/*
 * Fixed brushes for marking input as valid (Azure) or invalid (PaleVioletRed).
 */
using System.Windows.Media;

namespace UltimateTopographyEditTool.Common
{
    public static class ViewColors
    {
        public static SolidColorBrush ValidBrush => Brushes.Azure;
        public static SolidColorBrush InvalidBrush => Brushes.PaleVioletRed;
    }
}
