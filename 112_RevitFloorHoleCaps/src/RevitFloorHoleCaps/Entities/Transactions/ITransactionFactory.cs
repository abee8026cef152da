using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.Transactions
{
    /// <summary>
    /// Starts transactions: a sub-transaction inside an open one.
    /// </summary>
    public interface ITransactionFactory
    {
        ITransaction StartTransaction(Document document, string name, bool swallowAllWarnings = false);

        ITransaction StartTransactionGroup(Document document, string name);
    }
}
