/*
 * Keeps the drawing-mode undo/redo history in static stacks, following the same push and pop rules
 * as the alignment history. It refreshes the drawing mode panel's undo/redo control instead. Undo
 * and Redo end by passing the drawing mode a Clone of the active state's alignment, not the stored
 * instance.
 */
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.DrawingMode.Management;
using System.Collections.Generic;
using System.Linq;

namespace AlignmentCreator.Common.States.DrawerStates
{
    public static class DrawerStatesManager
    {
        public static DrawerState InitialState;
        public static DrawerState ActiveState;
        public static Stack<State> UndoStates = new ();
        public static Stack<State> RedoStates = new ();

        /// <summary>
        /// A null state is not rejected here: it is pushed and becomes active. Creating a new
        /// RedoStates discards everything that was undone.
        /// </summary>
        public static void Add(DrawerState state)
        {
            RedoStates = new Stack<State>();
            UndoStates.Push(state);
            ActiveState = state;

            DrawingMode.DrawingModePanel?.undoRedoControl?.UpdateUndoRedoControl(UndoStates, RedoStates);
        }

        /// <summary>
        /// FirstOrDefault reads a stack's top, so after popping, the state beneath becomes active,
        /// or InitialState once the stack is empty.
        /// </summary>
        public static void Undo(int steps = 1)
        {
            for (int i = 0; i < steps; i++)
            {
                if (UndoStates.Any())
                {
                    State state = UndoStates.Pop();
                    RedoStates.Push(state);

                    ActiveState = UndoStates.FirstOrDefault() as DrawerState;
                    if (ActiveState == null)
                    {
                        ActiveState = InitialState;
                    }
                }
            }

            DrawingMode.DrawingModePanel?.undoRedoControl?.UpdateUndoRedoControl(UndoStates, RedoStates);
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
                    if (ActiveState == null)
                    {
                        ActiveState = InitialState;
                    }
                }
            }

            DrawingMode.DrawingModePanel?.undoRedoControl?.UpdateUndoRedoControl(UndoStates, RedoStates);
            DrawingMode.DrawingModePanel.DrawingMode?.SetState(ActiveState.EnvAlignment.Clone());
        }
    }
}
