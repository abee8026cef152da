/*
 * Declares an event-style contract with a parameterless Init and a Raise that carries a
 * PositionMark from the undo/redo namespace.
 */
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;

namespace UltimateTopographyEditTool.Entities.EditSketchNS.AfterNewCreationReturnEventNS
{
    interface IAfterNewCreationReturnEvent
    {
        void Init();
        void Raise(CommonToolsNS.UndoRedoManagerNS.PositionMark positionMark);
    }
}
