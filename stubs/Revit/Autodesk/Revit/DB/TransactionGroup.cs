// Stand-in for the host (Revit API): a group of transactions that start together and end as one.
using System;

namespace Autodesk.Revit.DB
{
    public class TransactionGroup : IDisposable
    {
        private readonly Document _document;
        private TransactionStatus _status = TransactionStatus.Uninitialized;

        public TransactionGroup(Document document)
        {
            _document = document;
        }

        public TransactionGroup(Document document, string name) : this(document)
        {
            Name = name;
        }

        public TransactionStatus Assimilate() => _status = TransactionStatus.Committed;

        public TransactionStatus Commit() => _status = TransactionStatus.Committed;

        public void Dispose() { }

        public TransactionStatus GetStatus() => _status;

        public string Name { get; private set; }

        public TransactionStatus RollBack() => _status = TransactionStatus.RolledBack;

        public TransactionStatus Start() => _status = TransactionStatus.Started;

        public TransactionStatus Start(string name)
        {
            Name = name;
            return Start();
        }
    }
}
