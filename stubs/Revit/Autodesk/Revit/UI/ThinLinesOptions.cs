// Stand-in for the host (Revit API): the session's thin lines switch.
namespace Autodesk.Revit.UI
{
    public static class ThinLinesOptions
    {
        public static bool AreThinLinesEnabled { get; set; }
    }
}
