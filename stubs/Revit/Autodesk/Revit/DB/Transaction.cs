// Stand-in for the host (Revit API): a transaction on a document; it starts, commits, or rolls back what was added or deleted.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Transaction : IDisposable
    {
        private readonly Document _document;
        private FailureHandlingOptions _failureHandlingOptions = new FailureHandlingOptions();
        private IDictionary<long, Element> _snapshot;
        private TransactionStatus _status = TransactionStatus.Uninitialized;

        public Transaction(Document document)
        {
            _document = document;
        }

        public Transaction(Document document, string name) : this(document)
        {
            Name = name;
        }

        /// <summary>The posted failures go to the preprocessor first, then to the application's FailuresProcessing handlers; what is left answers its default: warnings close, errors take their first resolution.</summary>
        public TransactionStatus Commit()
        {
            if (_status != TransactionStatus.Started)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started.");
            var accessor = new FailuresAccessor(_document.PendingFailures, _document);
            if (_failureHandlingOptions.Preprocessor?.PreprocessFailures(accessor) == FailureProcessingResult.ProceedWithRollBack)
                return RollBack();
            if (_document.Application?.RaiseFailuresProcessing(accessor) == FailureProcessingResult.ProceedWithRollBack)
                return RollBack();
            foreach (var failure in accessor.GetFailureMessages().Where(f => f.GetSeverity() != FailureSeverity.Warning))
                accessor.ResolveFailure(failure);
            _document.PendingFailures.Clear();
            _document.OpenTransaction = null;
            _document.IsModified = true;
            UIFrameworkServices.QuickAccessToolBarService.Record(Name);
            return _status = TransactionStatus.Committed;
        }

        public TransactionStatus Commit(FailureHandlingOptions options)
        {
            SetFailureHandlingOptions(options);
            return Commit();
        }

        public void Dispose()
        {
            if (_status == TransactionStatus.Started)
                RollBack();
        }

        public FailureHandlingOptions GetFailureHandlingOptions() => _failureHandlingOptions;

        public string GetName() => Name;

        public TransactionStatus GetStatus() => _status;

        public bool HasEnded() => _status == TransactionStatus.Committed || _status == TransactionStatus.RolledBack;

        public bool HasStarted() => _status != TransactionStatus.Uninitialized;

        public bool IsValidObject => true;

        public string Name { get; private set; }

        public TransactionStatus RollBack()
        {
            if (_status != TransactionStatus.Started)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started.");
            _document.Restore(_snapshot);
            _document.PendingFailures.Clear();
            _document.OpenTransaction = null;
            return _status = TransactionStatus.RolledBack;
        }

        public TransactionStatus RollBack(FailureHandlingOptions options)
        {
            SetFailureHandlingOptions(options);
            return RollBack();
        }

        public FailureHandlingOptions SetFailureHandlingOptions(FailureHandlingOptions options) => _failureHandlingOptions = options;

        public void SetName(string name) => Name = name;

        public TransactionStatus Start()
        {
            if (_document.OpenTransaction != null)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Another transaction is open in the document.");
            _snapshot = _document.Snapshot();
            _document.OpenTransaction = this;
            return _status = TransactionStatus.Started;
        }

        public TransactionStatus Start(string name)
        {
            Name = name;
            return Start();
        }
    }
}
