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

        private readonly IList<string> _transactionNames = new List<string>();

        public Autodesk.Revit.DB.Document Document { get; }

        /// <summary>The elements the transaction added; the stand-in's transactions report none.</summary>
        public ICollection<Autodesk.Revit.DB.ElementId> GetAddedElementIds() => new List<Autodesk.Revit.DB.ElementId>();

        public Autodesk.Revit.DB.Document GetDocument() => Document;

        public IList<string> GetTransactionNames() => _transactionNames;

        public UndoOperation Operation { get; }
    }
}
