/*
 * Keeps the rotation history as two stacks of named states. Add pushes a new state and clears the
 * redo stack. Undo and Redo move states between the stacks, place the states to replay into
 * CurrentStates, set the handler's step and progress, and hand focus back to Revit. The undo/redo
 * control is refreshed after every change.
 */
using System.Collections.Generic;
using System.Linq;
using RotateElement.UI.Controls;

namespace RotateElement.Common.States
{
    public class RotationState
    {
        public string StateName = string.Empty;
        public List<ElementRotation> ElementRotations = new List<ElementRotation>();

        public RotationState(string stateName) => StateName = stateName;
    }

    public class StatesManager
    {
        /// <summary>
        /// Fallback for activeState once the undo stack is empty.
        /// </summary>
        RotationState _preRotationState;
        RotationState activeState;
        UndoRedo UndoRedoControl;

        public List<ElementRotation> ElementRotations = new List<ElementRotation>();
        public List<RotationState> CurrentStates = new List<RotationState>();
        public Stack<RotationState> UndoStates = new Stack<RotationState>();
        public Stack<RotationState> RedoStates = new Stack<RotationState>();

        public StatesManager(UndoRedo undoRedoControl) => UndoRedoControl = undoRedoControl;

        public void Add(RotationState state)
        {
            RedoStates = new Stack<RotationState>();
            UndoStates.Push(state);
            activeState = state;
            UndoRedoControl?.UpdateUndoRedoControl(UndoStates, RedoStates);
        }

        public void Undo(int steps = 1)
        {
            for (int i = 0; i < steps; i++)
            {
                if (UndoStates.Any())
                {
                    var lastState = UndoStates.Pop();
                    RedoStates.Push(lastState);
                    // FirstOrDefault on a Stack returns its top, so the active state becomes
                    // whichever state is now on top.
                    activeState = UndoStates.FirstOrDefault();
                    if (activeState == null)
                        activeState = _preRotationState;

                }
            }
            UndoRedoControl?.UpdateUndoRedoControl(UndoStates, RedoStates);

            // Progress uses the requested steps even if fewer states were available; Take returns
            // only what exists. Example: with undo stack A,B,C and C on top, Undo(2) leaves A
            // active and sets CurrentStates to B,C.
            if (steps > 0)
            {
                CurrentStates = RedoStates.Take(steps).ToList();
                RotateElementHandler.Progress = steps;
                RotateElementHandler.CurrentStep = RotationAction.Undo;
                WindowNative.ToggleWindow();
            }
        }

        public void Redo(int steps = 1)
        {
            for (int i = 0; i < steps; i++)
            {
                if (RedoStates.Any())
                {
                    var lastState = RedoStates.Pop();
                    UndoStates.Push(lastState);
                    activeState = UndoStates.FirstOrDefault();
                    if (activeState == null)
                        activeState = _preRotationState;
                }
            }
            UndoRedoControl?.UpdateUndoRedoControl(UndoStates, RedoStates);

            if (steps > 0)
            {
                // The redone states are now on top of the undo stack, newest first.
                CurrentStates = UndoStates.Take(steps).ToList();
                RotateElementHandler.Progress = steps;
                RotateElementHandler.CurrentStep = RotationAction.Redo;
                WindowNative.ToggleWindow();
            }
        }
    }
}
