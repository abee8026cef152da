// Stand-in for the host (Revit API): the user's selection options of the session (one set, kept in memory).
namespace Autodesk.Revit.UI
{
    public class SelectionUIOptions
    {
        private static readonly SelectionUIOptions _options = new SelectionUIOptions();

        private SelectionUIOptions()
        {
        }

        public static SelectionUIOptions GetSelectionUIOptions() => _options;

        public bool DragOnSelection { get; set; } = true;

        public bool SelectLinks { get; set; } = true;

        public bool SelectPinned { get; set; } = true;

        public bool SelectUnderlay { get; set; }

        public bool SelectFaces { get; set; }
    }
}
