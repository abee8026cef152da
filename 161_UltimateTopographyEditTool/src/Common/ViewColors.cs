/*
 * Fixed WPF brushes used to mark values as valid or invalid.
 */
using System.Windows.Media;

namespace UltimateTopographyEditTool.Common;

public static class ViewColors
{
    public static SolidColorBrush ValidBrush => Brushes.Azure;

    public static SolidColorBrush InvalidBrush => Brushes.PaleVioletRed;
}
