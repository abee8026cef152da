// Stand-in for the host (Revit API): a sub-transaction inside an open transaction; rolling it back undoes what it added or deleted and the type changes.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class SubTransaction : IDisposable
    {
        private readonly Document _document;
        private IDictionary<long, Element> _snapshot;
        private TransactionStatus _status = TransactionStatus.Uninitialized;
        private Dictionary<long, ElementId> _types;

        public SubTransaction(Document document)
        {
            _document = document;
        }

        public TransactionStatus Commit()
        {
            if (_status != TransactionStatus.Started)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The sub-transaction has not been started.");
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

        public TransactionStatus RollBack()
        {
            if (_status != TransactionStatus.Started)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The sub-transaction has not been started.");
            _document.Restore(_snapshot);
            foreach (var element in _document.Elements)
                if (_types.TryGetValue(element.Id.Value, out var typeId) && element.TypeId != typeId)
                    element.ChangeTypeId(typeId);
            return _status = TransactionStatus.RolledBack;
        }

        public TransactionStatus Start()
        {
            if (!_document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A sub-transaction needs an open transaction.");
            _snapshot = _document.Snapshot();
            _types = System.Linq.Enumerable.ToDictionary(_document.Elements, e => e.Id.Value, e => e.TypeId);
            return _status = TransactionStatus.Started;
        }
    }
}
