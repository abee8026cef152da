// Stand-in for the host (Revit API): groups transactions; a roll back restores what the document held at the start.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class TransactionGroup : System.IDisposable
    {
        private readonly Document _document;
        private IDictionary<long, Element> _snapshot;
        private TransactionStatus _status = TransactionStatus.Uninitialized;

        public TransactionGroup(Document document)
        {
            _document = document;
        }

        public TransactionStatus Assimilate() => _status = TransactionStatus.Committed;

        public TransactionStatus Commit() => _status = TransactionStatus.Committed;

        public void Dispose()
        {
            if (_status == TransactionStatus.Started)
                RollBack();
        }

        public TransactionStatus GetStatus() => _status;

        public TransactionStatus RollBack()
        {
            _document.Restore(_snapshot);
            return _status = TransactionStatus.RolledBack;
        }

        public TransactionStatus Start(string name)
        {
            _snapshot = _document.Snapshot();
            return _status = TransactionStatus.Started;
        }
    }
}
