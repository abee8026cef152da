/*
 * Shared WPF brushes for valid (Azure) and invalid (PaleVioletRed) states; the built-in brushes
 * are frozen.
 */
using System.Windows.Media;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.ViewModel
{
    public static class ViewColors
    {
        public static SolidColorBrush ValidBrush => Brushes.Azure;

        public static SolidColorBrush InvalidBrush => Brushes.PaleVioletRed;
    }
}
