using System.Windows.Media;

/// <summary>
/// The brushes the undo/redo lists colour their entries with: the form's own background (the
/// theme's off-white the entries are created with), the theme's light blue for the entries a step
/// would take back, and the entries' text.
/// </summary>
internal static class VisualsColoringControl
{
    public static SolidColorBrush BackgroundFormColor => ThemeBrushes.OffWhiteBrush;
    public static SolidColorBrush StateSelectedBackgroundColor => ThemeBrushes.LightBlueBrush;
    public static SolidColorBrush ListBoxItemForegroundColor = new SolidColorBrush(Colors.Black);
}
