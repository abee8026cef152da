// Stand-in for the host (Revit API): the arguments of the event raised after another view became active.
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.UI.Events
{
    public class ViewActivatedEventArgs : RevitAPIEventArgs
    {
        public ViewActivatedEventArgs(Document document, View previousActiveView, View currentActiveView)
        {
            Document = document;
            PreviousActiveView = previousActiveView;
            CurrentActiveView = currentActiveView;
        }

        public View CurrentActiveView { get; }

        public Document Document { get; }

        public View PreviousActiveView { get; }
    }
}
