/*
 * If the document is already modifiable, an open transaction exists, so a sub-transaction is
 * nested in it and the name and warning flag are unused.
 */
using Autodesk.Revit.DB;


namespace AI.RevitFloorIsogypsumGenerator.Entities.Transactions
{
    public class RevitTransactionFactory : ITransactionFactory
    {
        public ITransaction StartTransaction(Document document, string name, bool swallowAllWarnings = false)
        {
            if (document.IsModifiable)
            {
                return new RevitSubTransaction(document);
            }
            else
            {
                return new RevitTransaction(document, name, swallowAllWarnings);
            }
        }
    }
}
