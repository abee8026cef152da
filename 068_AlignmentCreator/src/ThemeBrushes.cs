/*
 * Shared WPF brushes in fixed colours: four blues, an off-white and light gray, plus a theme
 * switch. The fields are static and writable, so any reassignment is seen by every user.
 */
using System.Windows.Media;

internal static class ThemeBrushes
{
    public static SolidColorBrush LightBlueBrush = new SolidColorBrush(Color.FromRgb(177, 210, 241));
    public static SolidColorBrush MediumBlueBrush = new SolidColorBrush(Color.FromRgb(60, 127, 177));
    public static SolidColorBrush PaleBlueBrush = new SolidColorBrush(Color.FromRgb(195, 224, 238));
    public static SolidColorBrush StrongBlueBrush = new SolidColorBrush(Color.FromRgb(2, 97, 191));
    public static SolidColorBrush OffWhiteBrush = new SolidColorBrush(Color.FromRgb(245, 245, 245));
    public static SolidColorBrush GrayBrush = new SolidColorBrush(Colors.LightGray);
    public static bool IsThemeEnabled = true;
}
