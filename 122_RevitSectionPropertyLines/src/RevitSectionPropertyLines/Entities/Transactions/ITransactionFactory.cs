using Autodesk.Revit.DB;

namespace RevitSectionPropertyLines.Entities.Transactions
{
    public interface ITransactionFactory
    {
        ITransaction StartTransaction(Document document, string name, bool swallowAllWarnings = false);
    }
}
