/*
 * Exposes the two WPF brushes named for valid and invalid states, Azure and PaleVioletRed.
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
