// Stand-in for the host (Revit API): the arguments of the event raised before another view becomes active.
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.UI.Events
{
    public class ViewActivatingEventArgs : RevitAPIEventArgs
    {
        public ViewActivatingEventArgs(Document document, View currentActiveView, View newActiveView)
        {
            Document = document;
            CurrentActiveView = currentActiveView;
            NewActiveView = newActiveView;
        }

        public View CurrentActiveView { get; }

        public Document Document { get; }

        public View NewActiveView { get; }
    }
}
