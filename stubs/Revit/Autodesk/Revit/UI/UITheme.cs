// Stand-in for the host (Revit API): the light or dark theme of the host's user interface.
namespace Autodesk.Revit.UI
{
    public enum UITheme
    {
        Light,
        Dark
    }
}
