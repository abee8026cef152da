/*
 * Keeps the alignment undo/redo history in static stacks, where the top of UndoStates is the
 * active state and InitialState is the fallback beneath it. Add pushes a new state and drops the
 * redo history. Undo and Redo move entries between the stacks, refresh the undo/redo control and
 * optionally rebuild cross sections. They then raise the UI external event so the current mode is
 * stopped and started again.
 */
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Others;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlignmentCreator.Common.States.AlignmentStates
{
    public static class AlignmentStatesManager
    {
        #region Public Properties
        /// <summary>
        /// Never pushed onto UndoStates; used whenever the stack offers no AlignmentState.
        /// </summary>
        public static AlignmentState InitialState;
        public static AlignmentState ActiveState;
        public static Stack<State> UndoStates = new Stack<State>();
        public static Stack<State> RedoStates = new Stack<State>();
        #endregion

        #region Public Methods
        public static void Add(Document doc, AlignmentState state)
        {
            if (state is null)
                return;

            // A new edit invalidates anything that was undone, so the redo history is replaced
            // with an empty stack.
            RedoStates = new Stack<State>();
            UndoStates.Push(state);
            ActiveState = state;

            UIControlHandler
                .Window
                ?.undoRedoControl
                ?.UpdateUndoRedoControl(UndoStates, RedoStates);

            AlignmentFlags.ShowEnvAlignment(doc, ActiveState.EnvAlignment, true);
        }

        public static void Undo(int steps = 1)
        {
            // Steps beyond the stack size do nothing. Example: UndoStates A, B, C with C on top
            // and Undo(2) moves C then B to RedoStates, leaving A active; a third step would move
            // A and fall back to InitialState.
            for (int i = 0; i < steps; i++)
            {
                if (UndoStates.Any())
                {
                    State state = UndoStates.Pop();
                    RedoStates.Push(state);
                    // FirstOrDefault on a Stack reads the top entry without popping it.
                    ActiveState = UndoStates.FirstOrDefault() as AlignmentState;

                    if (ActiveState is null)
                        ActiveState = InitialState;
                }
            }

            UIControlHandler
                .Window
                ?.undoRedoControl
                ?.UpdateUndoRedoControl(UndoStates, RedoStates);

            if(AlignmentFlags.RequestRefreshInCommands)
                ActiveState?.EnvAlignment?.RebuildCrossSectionGeometry(true);
            UIControlHandler.StayInCurrentMode = true;
            // Raising the event makes Revit call UIControlHandler.Execute, which stops the running
            // mode and starts the one matching ActiveMode.
            AlignmentSetup.SetExternalEventRequest(UIControlHandler.Instance.Raise());
            WindowTools.CancelSelection(true);
        }

        public static void Redo(int steps = 1)
        {
            for (int i = 0; i < steps; i++)
            {
                if (RedoStates.Any())
                {
                    State state = RedoStates.Pop();
                    UndoStates.Push(state);
                    ActiveState = UndoStates.FirstOrDefault() as AlignmentState;

                    if (ActiveState is null)
                        ActiveState = InitialState;
                }
            }

            UIControlHandler
                .Window
                ?.undoRedoControl
                ?.UpdateUndoRedoControl(UndoStates, RedoStates);
            
            if (AlignmentFlags.RequestRefreshInCommands)
                ActiveState?.EnvAlignment?.RebuildCrossSectionGeometry(true);

            UIControlHandler.StayInCurrentMode = true;
            AlignmentSetup.SetExternalEventRequest(UIControlHandler.Instance.Raise());
            WindowTools.CancelSelection(true);
        }
        
        /// <summary>
        /// Returns the entry just below the active one. Example: with A, B and B on top it returns
        /// A; with one entry or none it returns InitialState.
        /// </summary>
        public static AlignmentState GetPreviousState()
        {
            AlignmentState state = null;
            if (UndoStates.Count() > 1)
            {
                state = UndoStates
                    .Skip(1)
                    .Take(1)
                    .FirstOrDefault() as AlignmentState;
            }
            if (state is null)
            {
                state = InitialState;
            }
            return state;
        }
        #endregion
    }
}
