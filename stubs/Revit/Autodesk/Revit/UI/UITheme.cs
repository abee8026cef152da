// Stand-in for the host (Revit API): the themes of the host's user interface.
namespace Autodesk.Revit.UI
{
    public enum UITheme
    {
        Light = 0,
        Dark = 1
    }
}
