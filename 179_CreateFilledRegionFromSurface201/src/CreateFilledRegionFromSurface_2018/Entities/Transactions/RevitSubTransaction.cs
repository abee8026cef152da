/*
 * Wraps a Revit SubTransaction for use while a transaction is already open, starting it on
 * construction. Commit also regenerates the document so that geometry read afterwards reflects the
 * committed changes, and Dispose releases the sub-transaction.
 */
using Autodesk.Revit.DB;

namespace CreateFilledRegionFromSurface_2018.Entities.Transactions
{
    public class RevitSubTransaction : ITransaction
    {
        private readonly Document _document;
        private readonly SubTransaction _subTransaction;

        public RevitSubTransaction(Document document)
        {
            _document = document;
            _subTransaction = new SubTransaction(document);
            _subTransaction.Start();
        }

        public void Dispose()
        {
            _subTransaction.Dispose();
        }

        public void Commit()
        {
            _subTransaction.Commit();
            _document.Regenerate();
        }

        public void RollBack()
        {
            _subTransaction.RollBack();
        }
    }
}
