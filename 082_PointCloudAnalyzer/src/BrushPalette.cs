/*
 * Holds shared WPF solid-colour brushes and an on/off flag as static fields that any UI code can
 * read or replace.
 */
using System.Windows.Media;

internal static class BrushPalette
{
    /// <summary>
    /// Each brush is created once when the type initializes and is shared, so changing its Color
    /// changes every element using it.
    /// </summary>
    public static SolidColorBrush LightBlueBrush = new SolidColorBrush(Color.FromRgb(177, 210, 241));
    public static SolidColorBrush MidBlueBrush = new SolidColorBrush(Color.FromRgb(60, 127, 177));
    public static SolidColorBrush PaleBlueBrush = new SolidColorBrush(Color.FromRgb(195, 224, 238));
    public static SolidColorBrush StrongBlueBrush = new SolidColorBrush(Color.FromRgb(2, 97, 191));
    public static SolidColorBrush OffWhiteBrush = new SolidColorBrush(Color.FromRgb(245, 245, 245));
    public static SolidColorBrush LightGrayBrush = new SolidColorBrush(Colors.LightGray);
    public static bool IsEnabled = true;
}
