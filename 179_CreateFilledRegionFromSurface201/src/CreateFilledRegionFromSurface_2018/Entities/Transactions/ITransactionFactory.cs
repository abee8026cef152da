/*
 * Declares how to open a named transaction or transaction group on a document, with a flag for
 * swallowing warnings.
 */
using Autodesk.Revit.DB;

namespace FilledRegionMy.Entities.Transactions
{
   public interface ITransactionFactory
   {
      ITransaction StartTransaction(Document document, string name, bool swallowAllWarnings = false);

      ITransaction StartTransactionGroup(Document document, string name);
   }
}
