/*
 * Supplies the WPF brushes for valid and invalid states: Azure and PaleVioletRed.
 */
using System.Windows;
using System.Windows.Media;

namespace ResultingSurfaceIoC.Services.Common
{
    public static class ViewColors
    {
        public static Brush ValidBrush => Brushes.Azure;
        public static Brush InValidBrush => Brushes.PaleVioletRed;
    }
}
