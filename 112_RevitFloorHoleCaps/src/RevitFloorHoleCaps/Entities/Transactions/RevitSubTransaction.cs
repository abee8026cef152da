/*
 * Wraps a Revit SubTransaction that starts on construction, for use inside a transaction that is
 * already open.
 */
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.Transactions
{
    public class RevitSubTransaction : ITransaction
    {
        private readonly Document document;
        private readonly SubTransaction revitSubTransaction;

        public RevitSubTransaction(Document document)
        {
            this.document = document;
            revitSubTransaction = new SubTransaction(document);
            revitSubTransaction.Start();
        }
        public void Dispose()
        {
            revitSubTransaction.Dispose();
        }

        public void Commit()
        {
            revitSubTransaction.Commit();
            // Regenerating after the commit lets later code in the enclosing transaction read the
            // updated geometry.
            document.Regenerate();
        }

        public void RollBack()
        {
            revitSubTransaction.RollBack();
        }
    }
}
