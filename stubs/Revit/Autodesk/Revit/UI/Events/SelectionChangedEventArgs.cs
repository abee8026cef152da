// Stand-in for the host (Revit API): tells that the selection of a document changed.
using System;

namespace Autodesk.Revit.UI.Events
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(Autodesk.Revit.DB.Document document)
        {
            Document = document;
        }

        public Autodesk.Revit.DB.Document GetDocument() => Document;

        private Autodesk.Revit.DB.Document Document { get; }
    }
}
