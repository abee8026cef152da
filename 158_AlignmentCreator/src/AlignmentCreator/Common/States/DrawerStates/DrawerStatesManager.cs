/*
 * Holds the drawing-mode undo/redo history in static stacks whose top undo entry is the active
 * DrawerState, with InitialState as the fallback. It mirrors the alignment history. Add pushes a
 * state and discards the redo entries. Undo and Redo move entries between the stacks and refresh
 * the drawing panel's undo/redo control, then hand a Clone of the active state's alignment to the
 * drawing mode.
 */
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Common.Modes.DrawingMode.Management;
using AlignmentCreator.Common.UIController.Managers;
using System.Collections.Generic;
using System.Linq;

namespace AlignmentCreator.Common.States.DrawerStates
{
    public static class DrawerStatesManager
    {
        #region Public Properties
        public static DrawerState InitialState;
        public static DrawerState ActiveState;
        public static Stack<State> UndoStates = new Stack<State>();
        public static Stack<State> RedoStates = new Stack<State>();
        #endregion

        #region Public Methods
        public static void Add(DrawerState state)
        {
            // Adding after an undo discards the undone entries.
            RedoStates = new Stack<State>();
            UndoStates.Push(state);
            ActiveState = state;

            DrawingMode.DrawingModePanel?.undoRedoControl?.UpdateUndoRedoControl(UndoStates, RedoStates);
        }

        public static void Undo(int steps = 1)
        {
            for (int i = 0; i < steps; i++)
            {
                if (UndoStates.Any())
                {
                    State state = UndoStates.Pop();
                    RedoStates.Push(state);
                    // Reads the new top without popping; an empty stack or a non-DrawerState entry
                    // falls back to InitialState.
                    ActiveState = UndoStates.FirstOrDefault() as DrawerState;

                    if (ActiveState is null)
                        ActiveState = InitialState;
                }
            }

            DrawingMode.DrawingModePanel?.undoRedoControl?.UpdateUndoRedoControl(UndoStates, RedoStates);

            // The drawing mode receives Clone() of the stored alignment rather than the instance
            // kept in the history.
            DrawingMode.DrawingModePanel.DrawingMode?.SetState(ActiveState.EnvAlignment.Clone());
        }

        public static void Redo(int steps = 1)
        {
            for (int i = 0; i < steps; i++)
            {
                if (RedoStates.Any())
                {
                    State state = RedoStates.Pop();
                    UndoStates.Push(state);
                    ActiveState = UndoStates.FirstOrDefault() as DrawerState;

                    if (ActiveState is null)
                        ActiveState = InitialState;
                }
            }

            DrawingMode.DrawingModePanel?.undoRedoControl?.UpdateUndoRedoControl(UndoStates, RedoStates);

            DrawingMode.DrawingModePanel.DrawingMode?.SetState(ActiveState.EnvAlignment.Clone());
        }
        #endregion
    }
}
