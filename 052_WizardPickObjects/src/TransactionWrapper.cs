/*
 * Wraps either a single Revit Transaction or a TransactionGroup behind one set of calls, chosen
 * once by the constructor flag. Each method forwards to whichever object was created, and the
 * other field stays null. Callers start it and then commit, assimilate or roll back it, and they
 * can query HasStarted and HasEnded.
 */
using Autodesk.Revit.DB;

/// <summary>
/// Represents a transaction or a transaction group.
/// </summary>
internal sealed class TransactionWrapper
{
    private Document _document;
    private Transaction _transaction;
    private TransactionGroup _transGroup;

    /// <summary>
    /// The default false makes the wrapper a TransactionGroup. The flag never changes after
    /// construction.
    /// </summary>
    private bool _useTransaction = false;

    public TransactionWrapper(Document doc, string transName, bool useTransaction = false)
    {
        _document = doc;
        _useTransaction = useTransaction;

        if (_useTransaction)
            _transaction = new Transaction(doc, transName);
        else
            _transGroup = new TransactionGroup(doc, transName);
    }

    /// <summary>
    /// This is true exactly when the group object was created.
    /// </summary>
    public bool IsTransactionGroup()
    {
        return !_useTransaction;
    }

    public TransactionStatus Start()
    {
        TransactionStatus status = TransactionStatus.Uninitialized;

        if (_useTransaction)
            status = _transaction.Start();
        else
            status = _transGroup.Start();

        return status;
    }

    public TransactionStatus Commit()
    {
        TransactionStatus status = TransactionStatus.Uninitialized;

        if (_useTransaction)
            status = _transaction.Commit();
        else
            status = _transGroup.Commit();                        

        return status;
    }

    /// <summary>
    /// In group mode, Assimilate merges the group's committed transactions into one undo entry. In
    /// transaction mode, this behaves like Commit.
    /// </summary>
    public TransactionStatus CommitOrAssimilate()
    {
        TransactionStatus status = TransactionStatus.Uninitialized;

        if (_useTransaction)
            status = _transaction.Commit();
        else
            status = _transGroup.Assimilate();            

        return status;
    }

    /// <summary>
    /// This rolls back the single transaction, or in group mode the whole group, including
    /// transactions already committed inside it.
    /// </summary>
    public TransactionStatus RollBack()
    {
        TransactionStatus status = TransactionStatus.Uninitialized;

        if (_useTransaction)
            status = _transaction.RollBack();
        else
            status = _transGroup.RollBack();            

        return status;
    }

    public bool HasStarted()
    {
        bool hasStart = false;

        if (_useTransaction)
            hasStart = _transaction.HasStarted();
        else
            hasStart = _transGroup.HasStarted();

        return hasStart;
    }

    public bool HasEnded()
    {
        bool hasEnded = false;

        if (_useTransaction)
            hasEnded = _transaction.HasEnded();
        else
            hasEnded = _transGroup.HasEnded();

        return hasEnded;
    }
}
