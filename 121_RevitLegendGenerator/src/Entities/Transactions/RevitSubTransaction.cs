/*
 * Wraps a Revit sub-transaction that starts as soon as it is constructed. It is used when the
 * document already has an open transaction. Commit also regenerates the document, so geometry read
 * afterwards, such as tag bounding boxes, reflects the changes.
 */
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Transactions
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
            // Disposing without Commit ends the sub-transaction uncommitted.
            subTransaction.Dispose();
        }

        public void Commit()
        {
            subTransaction.Commit();
            document.Regenerate();
        }

        public void RollBack()
        {
            subTransaction.RollBack();
        }
    }
}
