/*
 * Wraps a Revit SubTransaction, which can run only inside an already-open transaction. It starts
 * at construction, and the document is regenerated after each commit.
 */
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Transactions;

public class RevitSubTransaction : ITransaction {
    private readonly Document        _document;
    private readonly SubTransaction _subTransaction;

    public RevitSubTransaction(Document document) {
        _document = document;
        
        _subTransaction = new SubTransaction(document);
        _subTransaction.Start();
    }
    
    public void Dispose() {
        _subTransaction.Dispose();
    }

    /// <summary>
    /// Regenerate after committing makes later reads, such as tag bounding boxes, reflect the
    /// committed changes.
    /// </summary>
    public void Commit() {
        _subTransaction.Commit();
        _document.Regenerate();
    }

    public void RollBack() {
        _subTransaction.RollBack();
    }
}
