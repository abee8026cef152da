// Stand-in for the host (Revit API): the theme the host's user interface is drawn in.
namespace Autodesk.Revit.UI
{
    public static class UIThemeManager
    {
        public static UITheme CurrentTheme { get; set; } = UITheme.Light;
    }
}
