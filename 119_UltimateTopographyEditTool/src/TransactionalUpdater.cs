using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Запускает обработчики документа в транзакции
/// </summary>
internal sealed class TransactionalUpdater : ITransactionRunner
{
    /// <summary>
    /// Текущий файл
    /// </summary>
    private Autodesk.Revit.DB.Document doc;
    /// <summary>
    ///  Словарь с обработчиками под идентификатор обработки
    /// </summary>
    private Dictionary<ProgressScope, IStartable> typesOfGetGeometry;
    /// <summary>
    /// Класс обработки
    /// </summary>
    public TransactionalUpdater()
    {

    }
    /// <summary>
    /// Установка текущего файла
    /// </summary>
    /// <param name="document">Текущий файл</param>
    public void RunInDocument(Autodesk.Revit.DB.Document document)
    {
        doc = document;
    }
    /// <summary>
    /// Инициализирует и запускает обработчики
    /// </summary>
    public void RunInTransaction()
    {
        // The handler dictionary is rebuilt on every call, so it is empty until RunInTransaction
        // has run.
        typesOfGetGeometry = GetTypesOfGetGeometry();
        foreach (KeyValuePair<ProgressScope, IStartable> keyValuePair in typesOfGetGeometry)
        {
            // Starts each handler once, outside any transaction.
            keyValuePair.Value.Start();
        }
    }
    /// <summary>
    /// Инициализирует обработчики
    /// </summary>
    /// <returns>Иницализированные обработчики</returns>
    private Dictionary<ProgressScope, IStartable> GetTypesOfGetGeometry()
    {
        // Only ProgressScope.All is registered. Asking RunInScope for any other scope throws
        // KeyNotFoundException.
        return new Dictionary<ProgressScope, IStartable> { { ProgressScope.All, new FailureReporter2() } };
    }
    /// <summary>
    /// Запускает обработчик в транзакции
    /// </summary>
    /// <param name="operation">Тип обработки</param>
    public void RunInScope(ProgressScope operation)
    {
        // Requires RunInDocument to have set doc and RunInTransaction to have filled the
        // dictionary first.
        Transaction transaction = new Transaction(doc);
        try
        {
            // Failure options are set before Start, so failures during this transaction are not
            // forced into modal dialogs.
            RunInTransactionScope(transaction);
            transaction.Start("Get geometry from buildings");
            typesOfGetGeometry[operation].StartFor(doc);
            // If the handler throws, Commit is skipped. Disposing an uncommitted transaction rolls
            // its changes back.
            transaction.Commit();
        }
        finally
        {
            transaction.Dispose();
        }
    }
    /// <summary>
    /// Остановить все окна ошибок, которые могут появится при работе
    /// </summary>
    /// <param name="transaction">Транзакция</param>
    public void RunInTransactionScope(Transaction transaction)
    {
        FailureHandlingOptions options = transaction.GetFailureHandlingOptions();
        options.SetForcedModalHandling(false);
        transaction.SetFailureHandlingOptions(options);
    }
    /// <summary>
    /// Остановить все окна ошибок, которые могут появится при работе
    /// </summary>
    /// <param name="transactionGroup">Группа транзакций</param>
    public void RunInGroup(TransactionGroup transactionGroup)
    {
        // Same rule as for a single transaction: failures inside the group are not forced into
        // modal dialogs.
        transactionGroup.IsFailureHandlingForcedModal = false;
    }
}
