/*
 * Black color and brush used as shared drawing defaults.
 */
using System.Windows.Media;

internal static class DefaultBrushes
{
	public static Color DefaultColor = Colors.Black;

	public static Brush DefaultBrush = Brushes.Black;
}
