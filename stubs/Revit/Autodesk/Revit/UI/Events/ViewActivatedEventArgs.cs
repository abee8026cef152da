// Stand-in for the host (Revit API): tells which view was activated, in which document.
using System;

namespace Autodesk.Revit.UI.Events
{
    public class ViewActivatedEventArgs : EventArgs
    {
        public ViewActivatedEventArgs(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.View currentActiveView, Autodesk.Revit.DB.View previousActiveView)
        {
            Document = document;
            CurrentActiveView = currentActiveView;
            PreviousActiveView = previousActiveView;
        }

        public Autodesk.Revit.DB.View CurrentActiveView { get; }

        public Autodesk.Revit.DB.Document Document { get; }

        public Autodesk.Revit.DB.View PreviousActiveView { get; }
    }
}
