/*
 * Revit external event handler that starts ending an alignment session. It saves the current view
 * navigation, then undoes the Revit undo list back through the tool's main transaction. Finally it
 * raises the finish event handled by FinishExternalEventHander.
 */
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Windows.Interop;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.States.AlignmentStates;
using View = Autodesk.Revit.DB.View;

namespace AlignmentCreator.Common.Handers;

public class RollbackTransactionsHandler : IExternalEventHandler
{
    public static ViewsProcessing.ViewNavigator ViewNavigator;
    public static ExternalEvent Instance;

    public RollbackTransactionsHandler(Document doc)
    {
        _doc = doc;
    }


    private Document _doc;

    public string GetName()
    {
        return "RollbackTransactions";
    }

    public void Execute(UIApplication uiapp)
    {
        #region создание истории навигации по видам

        try
        {
            // A fresh ViewNavigator replaces any earlier one; FinishExternalEventHander later
            // restores the views from it.
            ViewNavigator = new();
            ViewNavigator.Save(new UIDocument(_doc));
        }
        catch
        {
        }

        #endregion

        #region

        // rollbackIndex is a count: if the main transaction name is last found at index 2, the
        // count is 3, so three undo steps are requested, covering that entry and the two before
        // it. When the name is absent, LastIndexOf gives -1 and the count is 0.
        List<string> itemsFullList = UIFrameworkServices.QuickAccessToolBarService.collectUndoRedoItems(true).ToList();
        // Ищем порядковый номер инструмента создания
        int rollbackIndex = itemsFullList.LastIndexOf(AlignmentSetup.MainTransactionName) + 1;
        // Если инструмент не найден, то ничего не делаем
        // Если найден, то отменяем всё, что находится выщее в списке отмены
        if (rollbackIndex > 0)
        {
            try
            {
                // Undo failures are swallowed so the finish event below is still raised.
                UIFrameworkServices.QuickAccessToolBarService.performMultipleUndoRedoOperations(
                    true,
                    rollbackIndex);
            }
            catch
            {
            }
        }

        #endregion

        // Raised after the rollback, so FinishExternalEventHander builds on a document that has
        // already been rolled back; the request status returned by Raise is handed to
        // AlignmentSetup.
        AlignmentSetup.SetExternalEventRequest(FinishExternalEventHander.Instance.Raise());
    }
}
