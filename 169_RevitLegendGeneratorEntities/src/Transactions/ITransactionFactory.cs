using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Transactions
{
    public interface ITransactionFactory
    {
        ITransaction StartTransaction(Document document, string name, bool swallowAllWarnings = false);

        ITransaction StartTransactionGroup(Document document, string name);
    }
}
