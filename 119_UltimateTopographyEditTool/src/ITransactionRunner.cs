namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Runs work in a document, a transaction, a transaction group or a progress scope.
/// </summary>
internal interface ITransactionRunner
{
    void RunInDocument(Autodesk.Revit.DB.Document document);
    void RunInTransaction();
    void RunInScope(ProgressScope scope);
    void RunInTransactionScope(Autodesk.Revit.DB.Transaction transaction);
    void RunInGroup(Autodesk.Revit.DB.TransactionGroup transactionGroup);
}
