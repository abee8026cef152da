// Stand-in for the host (Revit API): tells that a document was changed by a transaction.
using System;
using System.Collections.Generic;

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

        private readonly ICollection<ElementId> _addedElementIds = new List<ElementId>();

        private readonly IList<string> _transactionNames = new List<string>();

        public Autodesk.Revit.DB.Document Document { get; }

        public ICollection<ElementId> GetAddedElementIds() => _addedElementIds;

        public Autodesk.Revit.DB.Document GetDocument() => Document;

        public IList<string> GetTransactionNames() => _transactionNames;

        public UndoOperation Operation { get; }
    }
}
