// Stand-in for the host (Revit API): the host's theme settings.
namespace Autodesk.Revit.UI
{
    public static class UIThemeManager
    {
        public static UITheme CurrentCanvasTheme { get; set; } = UITheme.Light;

        public static UITheme CurrentTheme { get; set; } = UITheme.Light;
    }
}
