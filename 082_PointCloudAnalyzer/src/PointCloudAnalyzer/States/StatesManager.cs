/*
 * Keeps the add-in's own undo and redo history as two stacks of state names, refreshes the
 * undo/redo control after each change and drives Revit's quick access toolbar undo or redo by the
 * same step count. Add starts a new branch of history, while Undo and Redo move names between the
 * stacks.
 */
using PointCloudAnalyzer.PointCloudToTopography.Handlers;
using System.Collections.Generic;
using System.Linq;
using UIFrameworkServices;

namespace PointCloudAnalyzer.States
{
    public static class StatesManager
    {
        /// <summary>
        /// Fallback active state once the undo stack is empty.
        /// </summary>
        public static string InitialState ;
        public static string ActiveState;
        public static Stack<string> UndoStates = new Stack<string>();
        public static Stack<string> RedoStates = new Stack<string>();
        /// <summary>
        /// Adds the specified state.
        /// </summary>
        /// <param name="state">The state.</param>
        public static void Add(string state)
        {
            // Any new state discards the redo history.
            RedoStates = new Stack<string>();
            UndoStates.Push(state);
            ActiveState = state;
            UIControlHandler.Window?.undoRedoControl?.UpdateUndoRedoControl(UndoStates, RedoStates);
        }
        /// <summary>
        /// Undoes the specified steps.
        /// </summary>
        /// <param name="steps">The steps.</param>
        public static void Undo(int steps = 1)
        {
            // Each step moves the top name to the redo stack, and steps past an empty stack do
            // nothing. For example, undo [C, B, A] with C on top and Undo(2) leaves undo [A], redo
            // [B, C] with B on top, and ActiveState A.
            for (int i = 0; i < steps; i++)
            {
                if (UndoStates.Any())
                {
                    string removeState = UndoStates.Pop();
                    RedoStates.Push(removeState);
                    // FirstOrDefault on a Stack yields its top, so the active state is the newest
                    // remaining name.
                    ActiveState = UndoStates.FirstOrDefault();
                    if (ActiveState == null)
                    {
                        ActiveState = InitialState;
                    }
                }
            }
            UIControlHandler.Window?.undoRedoControl?.UpdateUndoRedoControl(UndoStates, RedoStates);
            List<string> tmpStorage = QuickAccessToolBarService.collectUndoRedoItems(true).ToList();
            if (steps > 0)
            {
                try
                {
                    // Revit receives the requested step count, not the number of names actually
                    // moved; its errors are ignored.
                    QuickAccessToolBarService.performMultipleUndoRedoOperations(true, steps);
                }
                catch { }
            }
        }
        /// <summary>
        /// Redoes the specified steps.
        /// </summary>
        /// <param name="steps">The steps.</param>
        public static void Redo(int steps = 1)
        {
            for (int i = 0; i < steps; i++)
            {
                // Mirrors Undo: from the example above, Redo(1) moves B back onto the undo stack
                // and makes it active.
                if (RedoStates.Any())
                {
                    string removeState = RedoStates.Pop();
                    UndoStates.Push(removeState);
                    ActiveState = UndoStates.FirstOrDefault();
                    if (ActiveState == null)
                    {
                        ActiveState = InitialState;
                    }
                }
            }
            UIControlHandler.Window?.undoRedoControl?.UpdateUndoRedoControl(UndoStates, RedoStates);

            List<string> tmpStorage = QuickAccessToolBarService.collectUndoRedoItems(false).ToList();
            if (steps > 0)
            {
                try
                {
                    QuickAccessToolBarService.performMultipleUndoRedoOperations(false, steps);
                }
                catch { }
            }
        }
    }
}
