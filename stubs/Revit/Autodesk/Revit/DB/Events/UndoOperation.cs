// Stand-in for the host (Revit API): the kind of operation behind a document change.
namespace Autodesk.Revit.DB.Events
{
    public enum UndoOperation
    {
        TransactionCommitted = 0,
        TransactionUndone = 1,
        TransactionRedone = 2,
        TransactionRolledBack = 3,
        TransactionGroupRolledBack = 4,
        OperationUndone = 5,
        OperationRedone = 6,
    }
}
