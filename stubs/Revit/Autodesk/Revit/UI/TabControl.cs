// Stand-in for the host (Revit API): a ribbon control type that callers name but do not use.
namespace Autodesk.Revit.UI
{
    public class TabControl
    {
    }
}
