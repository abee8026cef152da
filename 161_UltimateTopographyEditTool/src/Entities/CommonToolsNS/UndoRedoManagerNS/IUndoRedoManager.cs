/*
 * Undo and redo over a UIDocument set with Init. PositionMark values mark a point in the history
 * and return to it, and further members give undo and redo counts, a transaction position to roll
 * back to, and the view model of the undo-redo panel.
 */
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.UndoRedoPanelNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS
{
    internal interface IUndoRedoManager
    {
        void AddToUndo();

        void UndoLast();

        void RedoLast();

        void Init(UIDocument uiDoc);

        void SetViewModel(UndoRedoViewModel viewModel);

        PositionMark Mark();

        bool DoesUndoContainMark(PositionMark mark);

        bool DoesUndoContainInitialMark();

        void ReturnToMark(PositionMark mark);

        void UndoToInitialMark();

        int UndoCountTo(PositionMark positionMark);

        void EraseRedo(Autodesk.Revit.DB.Document doc, string transactionName);

        int GetPossibleUndoCount();

        int GetPossibleRedoCount();

        int GetCurrentTransactionPosition();

        void RollbackToPosition(int position);
    }
}
