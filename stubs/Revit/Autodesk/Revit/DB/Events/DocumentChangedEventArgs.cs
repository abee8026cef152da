// Stand-in for the host (Revit API): what the host hands the DocumentChanged handlers.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Events
{
    public class DocumentChangedEventArgs : EventArgs
    {
        private readonly Document _document;
        private readonly IList<string> _transactionNames;

        public DocumentChangedEventArgs(Document document, UndoOperation operation, IList<string> transactionNames)
        {
            _document = document;
            Operation = operation;
            _transactionNames = transactionNames;
        }

        public Document GetDocument() => _document;

        public IList<string> GetTransactionNames() => _transactionNames;

        public UndoOperation Operation { get; }
    }
}
