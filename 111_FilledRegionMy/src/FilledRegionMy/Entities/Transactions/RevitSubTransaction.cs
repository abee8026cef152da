/*
 * Wraps a Revit sub-transaction that starts as soon as it is constructed, so the document must
 * already be inside an open transaction.
 */
using Autodesk.Revit.DB;

namespace FilledRegionMy.Entities.Transactions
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
            // Regenerating after the commit makes geometry and parameters read afterwards reflect
            // the committed changes.
            _document.Regenerate();
        }

        public void RollBack()
        {
            _subTransaction.RollBack();
        }
    }
}
