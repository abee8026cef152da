/*
 * Shared WPF brushes with fixed RGB colours for the tool's interface, plus the UseThemeColors
 * flag. Each is a public mutable static field, so a replacement made anywhere is seen by every
 * reader.
 */
using System.Windows.Media;

internal static class ThemeBrushes
{
    public static SolidColorBrush LightBlueBrush = new SolidColorBrush(Color.FromRgb(177, 210, 241));
    public static SolidColorBrush MidBlueBrush = new SolidColorBrush(Color.FromRgb(60, 127, 177));
    public static SolidColorBrush PaleBlueBrush = new SolidColorBrush(Color.FromRgb(195, 224, 238));
    public static SolidColorBrush StrongBlueBrush = new SolidColorBrush(Color.FromRgb(2, 97, 191));
    public static SolidColorBrush OffWhiteBrush = new SolidColorBrush(Color.FromRgb(245, 245, 245));
    public static SolidColorBrush LightGrayBrush = new SolidColorBrush(Colors.LightGray);
    public static bool UseThemeColors = true;
}
