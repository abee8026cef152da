using Autodesk.Revit.DB;

namespace CreateFilledRegionFromSurface_2018.Entities.Transactions
{
   public interface ITransactionFactory
   {
      /// <summary>
      /// Warnings are kept unless swallowAllWarnings is set.
      /// </summary>
      ITransaction StartTransaction(Document document, string name, bool swallowAllWarnings = false);

      ITransaction StartTransactionGroup(Document document, string name);
   }
}
