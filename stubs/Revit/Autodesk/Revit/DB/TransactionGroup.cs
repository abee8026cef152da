// Stand-in for the host (Revit API): a group of transactions on a document; it starts, assimilates (or commits) them, or rolls back what they added or deleted and the type changes.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class TransactionGroup : IDisposable
    {
        private readonly Document _document;
        private IDictionary<long, Element> _snapshot;
        private TransactionStatus _status = TransactionStatus.Uninitialized;
        private Dictionary<long, ElementId> _types;

        public TransactionGroup(Document document)
        {
            _document = document;
        }

        public TransactionGroup(Document document, string name) : this(document)
        {
            Name = name;
        }

        public TransactionStatus Assimilate() => Commit();

        public TransactionStatus Commit()
        {
            if (_status != TransactionStatus.Started)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction group has not been started.");
            return _status = TransactionStatus.Committed;
        }

        public void Dispose()
        {
            if (_status == TransactionStatus.Started)
                RollBack();
        }

        public TransactionStatus GetStatus() => _status;

        public bool HasEnded() => _status == TransactionStatus.Committed || _status == TransactionStatus.RolledBack;

        public bool HasStarted() => _status != TransactionStatus.Uninitialized;

        public bool IsFailureHandlingForcedModal { get; set; } = true;

        public bool IsValidObject => true;

        public string Name { get; private set; }

        public TransactionStatus RollBack()
        {
            if (_status != TransactionStatus.Started)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction group has not been started.");
            if (_document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A transaction is still open in the group.");
            _document.Restore(_snapshot);
            foreach (var element in _document.Elements)
                if (_types.TryGetValue(element.Id.Value, out var typeId) && element.TypeId != typeId)
                    element.ChangeTypeId(typeId);
            return _status = TransactionStatus.RolledBack;
        }

        public TransactionStatus Start()
        {
            if (_status == TransactionStatus.Started)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction group has already been started.");
            if (_document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A transaction is open in the document.");
            _snapshot = _document.Snapshot();
            _types = System.Linq.Enumerable.ToDictionary(_document.Elements, e => e.Id.Value, e => e.TypeId);
            return _status = TransactionStatus.Started;
        }

        public TransactionStatus Start(string name)
        {
            Name = name;
            return Start();
        }
    }
}
