using Autodesk.Revit.DB;
namespace ML.Entities;

/// <summary>
///     Factory that can create wrapped transactions instances of the transaction
/// </summary>
public interface ITransactionFactory //Фабрика создания транзакции Revit API с последующей сборкой
{
    /// <summary>
    ///     Starts transaction.
    /// </summary>
    /// <param name="document"></param>
    /// <param name="name">Name of transaction</param>
    /// <param name="swallowAllWarnings">Destroys all Revit's pop-up warnings during transaction commit</param>
    /// <returns><see cref="ITransaction"/>that dipsosing automaticaly calls RollBack() on non-committed Transaction</returns>
    ITransaction StartTransaction(Document document, string name, bool swallowAllWarnings = false);
     
    /// <summary>
    ///     Starts transaction group.
    /// </summary>
    /// <param name="document"></param>
    /// <param name="name">Name of transaction group</param>
    /// <returns><see cref="ITransaction"/></returns>
    ITransaction StartTransactionGroup(Document document, string name);
}
