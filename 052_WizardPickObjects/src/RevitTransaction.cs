/*
 * Wraps either a Revit Transaction or a SubTransaction behind one set of Start, Commit, Rollback
 * and status calls. The constructor picks the kind once, and it stays fixed for the object's life.
 * In sub-transaction mode, Revit requires a Transaction to be open on the document already, and
 * the name passed in is not used.
 */
using Autodesk.Revit.DB;

internal sealed class RevitTransaction
{
    private readonly Document _document;
    private readonly bool _useSubTransaction;
    private SubTransaction _subTransaction;
    private Transaction _transaction;
    public RevitTransaction(Document document, string transactionName, bool useSubTransaction = false)
    {
        _document = document;
        _useSubTransaction = useSubTransaction;
        if (_useSubTransaction)
            _subTransaction = new SubTransaction(document);
        else
            _transaction = new Transaction(document, transactionName);
    }
    public bool IsTransactionMode() => !_useSubTransaction;
    public TransactionStatus Start()
    {
        var result = TransactionStatus.Uninitialized;
        if (_useSubTransaction)
            result = _subTransaction.Start();
        else
            result = _transaction.Start();
        return result;
    }
    public TransactionStatus Commit()
    {
        var result = TransactionStatus.Uninitialized;
        if (_useSubTransaction)
        {
            result = _subTransaction.Commit();
            // Regenerating right after a sub-transaction commit updates the model, so code that
            // reads elements straight after Commit sees the changes before the enclosing
            // transaction ends.
            _document?.Regenerate();
        }
        else
            result = _transaction.Commit();
        return result;
    }
    public TransactionStatus Rollback()
    {
        var result = TransactionStatus.Uninitialized;
        if (_useSubTransaction)
            result = _subTransaction.RollBack();
        else
            result = _transaction.RollBack();
        return result;
    }
    public bool HasStarted()
    {
        var result = false;
        if (_useSubTransaction)
            result = _subTransaction.HasStarted();
        else
            result = _transaction.HasStarted();
        return result;
    }
    public bool HasEnded()
    {
        var result = false;
        if (_useSubTransaction)
            result = _subTransaction.HasEnded();
        else
            result = _transaction.HasEnded();
        return result;
    }
}
