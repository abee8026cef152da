/*
 * Wraps a Revit SubTransaction that starts on construction; Commit also regenerates the document
 * so later reads see updated geometry.
 */
namespace ML.Entities.Transactions {
    using Autodesk.Revit.DB;
    public class RevitSubTransaction: ITransaction {
        private readonly Document _document;
        private readonly SubTransaction _subTransaction;

        public RevitSubTransaction(Document document) {
            _document = document;
            _subTransaction = new SubTransaction(document);
            _subTransaction.Start();
        }
        public void Dispose() {
            _subTransaction.Dispose();
        }
        public void Commit() {
            _subTransaction.Commit();
            _document.Regenerate();
        }
        public void RollBack() {
            _subTransaction.RollBack();
        }
    }
}
