// Stand-in for the host (Revit API): the quick access toolbar: its undo/redo stack.
using System.Collections.Generic;
using System.Linq;

namespace UIFrameworkServices
{
    public static class QuickAccessToolBarService
    {
        private static readonly List<string> _redo = new List<string>();
        private static readonly List<string> _undo = new List<string>();

        /// <summary>The names on the undo (or redo) stack, the latest first.</summary>
        public static IList<string> collectUndoRedoItems(bool isUndo) => (isUndo ? _undo : _redo).ToList();

        /// <summary>Moves the latest count names from the undo stack to the redo stack (or back); the stand-in keeps no model history to roll back.</summary>
        public static void performMultipleUndoRedoOperations(bool isUndo, int count)
        {
            var from = isUndo ? _undo : _redo;
            var to = isUndo ? _redo : _undo;
            var moved = from.Take(count).ToList();
            from.RemoveRange(0, moved.Count);
            to.InsertRange(0, moved.AsEnumerable().Reverse());
        }

        /// <summary>A committed transaction's name goes on top of the undo stack and clears the redo stack.</summary>
        internal static void Record(string transactionName)
        {
            _undo.Insert(0, transactionName);
            _redo.Clear();
        }
    }
}
