using System;
using CurveDrawerNS.Misc;

namespace CurveDrawerNS.PublicClassesNS
{
    /// <summary>
    /// Settings for a curve drawer. The two object-typed members also raise callbacks whenever they
    /// are assigned.
    /// </summary>
    public class CurveDrawerManagerOptions
    {
        private Plugin _plugin = Plugin.Ultimate;
        public Plugin Plugin { get => _plugin; set => _plugin = value; }

        
        /// <summary>
        /// Defaults to true: changes made during selection are rolled back.
        /// </summary>
        private bool _rollbackChangesAfterSelection = true;
        public Boolean RollbackChangesAfterSelection { get => _rollbackChangesAfterSelection; set => _rollbackChangesAfterSelection = value; }

        
        /// <summary>
        /// Toggle Button For the Curve Drawer (Its going to be enabled/disabled by the Curve Drawer
        /// for the duration of a user to draw a curve)
        /// </summary>
        private object _toggleButtonElement = null;
        public object ToggleButtonElement {
            get => _toggleButtonElement;
            // The callback fires on every assignment, even when the value is the same or null.
            set {
                _toggleButtonElement = value;
                ToggleButtonElementChanged?.Invoke(value);
            }
        }
        
        /// <summary>
        /// A public field, so any holder of the options can replace or clear the subscribers.
        /// </summary>
        public Action<object> ToggleButtonElementChanged;


        /// <summary>
        /// Undo redo buttons on current window of application that are enabled&disabled by the Curve Drawer
        /// for the duration of a user to draw a curve
        /// </summary>
        private object _isUndoRedoEnabled = null;
        public object IsUndoRedoEnabled
        {
            get => _isUndoRedoEnabled;
            // Like ToggleButtonElement, each assignment notifies IsUndoRedoChanged with the new
            // value.
            set
            {
                _isUndoRedoEnabled = value;
                IsUndoRedoChanged?.Invoke(value);
            }
        }

        public Action<object> IsUndoRedoChanged;
        
        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool _addSequencesManagerInitialState = false;
        public bool AddSequencesManagerInitialState { get => _addSequencesManagerInitialState; set => _addSequencesManagerInitialState = value; }
    }
}
