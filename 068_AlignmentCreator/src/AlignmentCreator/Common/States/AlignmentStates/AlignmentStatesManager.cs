/*
 * Holds the global undo/redo history for alignment editing in two static stacks. After Add, or
 * after Undo or Redo moves a state, ActiveState is the top of UndoStates, or InitialState when
 * that stack is empty. Add pushes a new state and drops the redo history. Undo and Redo move
 * states between the stacks one at a time, then refresh the undo/redo control, rebuild
 * cross-section geometry while previewing, set StayInCurrentMode, raise the UI handler and cancel
 * the selection.
 */
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Common.Modes.Core;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Extensions;
using AlignmentCreator.Others;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlignmentCreator.Common.States.AlignmentStates
{
    public static class AlignmentStatesManager
    {
        public static AlignmentState InitialState;
        public static AlignmentState ActiveState;
        public static Stack<State> UndoStates = new();
        public static Stack<State> RedoStates = new();

        /// <summary>
        /// A null state is ignored and neither stack changes. Replacing RedoStates drops every
        /// undone state, so nothing can be redone after a fresh edit.
        /// </summary>
        public static void Add(Document doc, AlignmentState state)
        {
            if (state == null) return;

            RedoStates = new Stack<State>();
            UndoStates.Push(state);
            ActiveState = state;

            UIControlHandler.Window?.UndoRedoControl?.UpdateUndoRedoControl(UndoStates, RedoStates);

            PreviewShapes.Update(doc, ActiveState.EnvAlignment, true);
        }

        /// <summary>
        /// Stack enumeration starts at the top, so FirstOrDefault reads the new top. With
        /// UndoStates holding A, B, C (C on top), Undo() moves C to RedoStates and makes B active.
        /// Steps beyond the stack size are skipped without error.
        /// </summary>
        public static void Undo(int steps = 1)
        {
            for (int i = 0; i < steps; i++)
            {
                if (UndoStates.Any())
                {
                    State state = UndoStates.Pop();
                    RedoStates.Push(state);

                    ActiveState = UndoStates.FirstOrDefault() as AlignmentState;
                    if (ActiveState == null)
                    {
                        ActiveState = InitialState;
                    }
                }
            }

            UIControlHandler.Window?.UndoRedoControl?.UpdateUndoRedoControl(UndoStates, RedoStates);

            if (PreviewShapes.IsPreviewing)
                ActiveState?.EnvAlignment?.RebuildCrossSectionGeometry(true);
            
            UIControlHandler.StayInCurrentMode = true;
            UIControlHandler.Instance.Raise();
            WindowTools.CancelSelection(true);
        }

        /// <summary>
        /// Mirror of Undo: with C on top of RedoStates, Redo() pushes C back onto UndoStates and
        /// makes it active.
        /// </summary>
        public static void Redo(int steps = 1)
        {
            for (int i = 0; i < steps; i++)
            {
                if (RedoStates.Any())
                {
                    State state = RedoStates.Pop();
                    UndoStates.Push(state);

                    ActiveState = UndoStates.FirstOrDefault() as AlignmentState;
                    if (ActiveState == null)
                    {
                        ActiveState = InitialState;
                    }
                }
            }

            UIControlHandler.Window?.UndoRedoControl?.UpdateUndoRedoControl(UndoStates, RedoStates);

            if (PreviewShapes.IsPreviewing)
                ActiveState?.EnvAlignment?.RebuildCrossSectionGeometry(true);

            UIControlHandler.StayInCurrentMode = true;
            UIControlHandler.Instance.Raise();
            WindowTools.CancelSelection(true);
        }

        /// <summary>
        /// Returns the entry just below the top of UndoStates: B when the stack holds A, B, C with
        /// C on top. With fewer than two states, or when that entry is not an AlignmentState, it
        /// returns InitialState.
        /// </summary>
        public static AlignmentState GetPreviousState()
        {
            AlignmentState previousState = null;

            if (UndoStates.Count() > 1)
            {
                previousState = UndoStates.Skip(1).Take(1).FirstOrDefault() as AlignmentState;
            }

            if (previousState == null) previousState = InitialState;

            return previousState;
        }
    }
}
