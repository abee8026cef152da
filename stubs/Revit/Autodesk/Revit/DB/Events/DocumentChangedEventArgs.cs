// Stand-in for the host (Revit API): tells that a document was changed by a transaction.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Events
{
    public class DocumentChangedEventArgs : EventArgs
    {
        public DocumentChangedEventArgs(Autodesk.Revit.DB.Document document)
        {
            Document = document;
        }

        public DocumentChangedEventArgs(Autodesk.Revit.DB.Document document, UndoOperation operation, IList<string> transactionNames) : this(document)
        {
            Operation = operation;
            _transactionNames = transactionNames;
        }

        public DocumentChangedEventArgs(Autodesk.Revit.DB.Document document, UndoOperation operation, IList<string> transactionNames, ICollection<ElementId> addedElementIds) : this(document, operation, transactionNames)
        {
            _addedElementIds = addedElementIds;
        }

        public DocumentChangedEventArgs(Autodesk.Revit.DB.Document document, UndoOperation operation, IList<string> transactionNames, ICollection<ElementId> addedElementIds, ICollection<ElementId> modifiedElementIds) : this(document, operation, transactionNames, addedElementIds)
        {
            _modifiedElementIds = modifiedElementIds;
        }

        private readonly ICollection<ElementId> _addedElementIds = new List<ElementId>();

        private readonly ICollection<ElementId> _modifiedElementIds = new List<ElementId>();

        private readonly IList<string> _transactionNames = new List<string>();

        public Autodesk.Revit.DB.Document Document { get; }

        public ICollection<ElementId> GetAddedElementIds() => _addedElementIds;

        /// <summary>The added ids whose elements (still in the document) pass the filter.</summary>
        public ICollection<ElementId> GetAddedElementIds(ElementFilter filter) =>
            _addedElementIds.Where(id => Document.GetElement(id) is Element e && filter.PassesFilter(e)).ToList();

        public ICollection<ElementId> GetModifiedElementIds() => _modifiedElementIds;

        public Autodesk.Revit.DB.Document GetDocument() => Document;

        public IList<string> GetTransactionNames() => _transactionNames;

        public UndoOperation Operation { get; }
    }
}
