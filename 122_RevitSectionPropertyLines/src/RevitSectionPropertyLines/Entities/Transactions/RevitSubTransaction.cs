/*
 * Wraps a Revit SubTransaction that starts in the constructor, so it can only be created while the
 * document already has an open transaction.
 */
using Autodesk.Revit.DB;

namespace RevitSectionPropertyLines.Entities.Transactions
{
    public class RevitSubTransaction : ITransaction
    {
        private readonly Document document;
        private readonly SubTransaction subTransaction;

        public RevitSubTransaction(Document document)
        {
            this.document = document;
            subTransaction = new SubTransaction(document);
            subTransaction.Start();
        }

        public void Dispose()
        {
            subTransaction.Dispose();
        }

        public void Commit()
        {
            subTransaction.Commit();
            // Regenerates after commit so later reads in the enclosing transaction see updated
            // geometry.
            document.Regenerate();
        }

        public void RollBack()
        {
            subTransaction.RollBack();
        }
    }
}
