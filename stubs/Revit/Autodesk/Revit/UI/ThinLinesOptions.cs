// Stand-in for the host (Revit API): whether the views draw every line thin.
namespace Autodesk.Revit.UI
{
    public static class ThinLinesOptions
    {
        public static bool AreThinLinesEnabled { get; set; }
    }
}
