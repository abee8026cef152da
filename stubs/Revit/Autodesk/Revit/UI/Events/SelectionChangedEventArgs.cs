// Stand-in for the host (Revit API): tells that the selection of a document changed, and what is selected now.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Events
{
    public class SelectionChangedEventArgs : EventArgs
    {
        private readonly ISet<ElementId> _selectedElements;

        public SelectionChangedEventArgs(Document document, ICollection<ElementId> selectedElements = null)
        {
            Document = document;
            _selectedElements = new HashSet<ElementId>(selectedElements ?? new List<ElementId>());
        }

        public Document GetDocument() => Document;

        public ISet<ElementId> GetSelectedElements() => new HashSet<ElementId>(_selectedElements);

        private Document Document { get; }
    }
}
