/*
 * Shared brushes for the window's colour scheme: five fixed RGB shades and light gray, plus
 * IsThemeEnabled, which defaults to true. Each brush is a mutable static field that every user
 * shares.
 */
using System.Windows.Media;

internal static class ThemeColors
{
	public static SolidColorBrush AccentLightBrush = new SolidColorBrush(Color.FromRgb(177, 210, 241));

	public static SolidColorBrush AccentBrush = new SolidColorBrush(Color.FromRgb(60, 127, 177));

	public static SolidColorBrush PaleBrush = new SolidColorBrush(Color.FromRgb(195, 224, 238));

	public static SolidColorBrush StrongBrush = new SolidColorBrush(Color.FromRgb(2, 97, 191));

	public static SolidColorBrush NeutralBrush = new SolidColorBrush(Color.FromRgb(245, 245, 245));

	public static SolidColorBrush GrayBrush = new SolidColorBrush(Colors.LightGray);

	public static bool IsThemeEnabled = true;
}
