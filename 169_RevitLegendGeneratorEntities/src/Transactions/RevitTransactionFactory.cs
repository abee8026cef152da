/*
 * Returns the right kind of transaction wrapper for a document's state, or a transaction group
 * when several transactions should be merged.
 */
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Transactions;

public class RevitTransactionFactory : ITransactionFactory {
    public RevitTransactionFactory() { }
    
    /// <summary>
    /// Revit cannot open a second transaction while one is active. If the document is already
    /// modifiable, a sub-transaction nests inside the open one, and it takes no name.
    /// </summary>
    public ITransaction StartTransaction(Document document, string name, bool swallowAllWarnings = false) {
        if (document.IsModifiable) {
            return new RevitSubTransaction(document);
        }
        
        return new RevitTransaction(document, name);
    }
    
    public ITransaction StartTransactionGroup(Document document, string name) {
        return new RevitTransactionGroup(document, name);
    }
}
