/*
 * Settings handed to the manager. RollbackChangesAfterSelection defaults to true.
 * ToggleButtonElement and IsUndoRedoEnabled store the value first and then call their callback, so
 * a handler that reads the property already sees the new value. The callbacks fire on every
 * assignment, even when the value is unchanged.
 */
using System;
using CurveDrawerNS.Misc;

namespace CurveDrawerNS.PublicClassesNS
{
    public class CurveDrawerManagerOptions
    {
        #region Поля

        // Ссылка на объект плагина
        private Plugin _plugin;

        // Флаг, указывающий, нужно ли откатывать изменения после выбора
        private bool _rollbackChangesAfterSelection = true;

        // Свойства с событиями ToggleButtonElement и IsUndoRedoEnabled
        private object _toggleButtonElement;
        private object _isUndoRedoEnabled;

        // Подписка на событие, когда ToggleButtonElement меняется
        public Action<object> ToggleButtonElementChanged;

        // Подписка на событие, когда IsUndoRedoEnabled меняется
        public Action<object> IsUndoRedoChanged;

        private bool _addSequencesManagerInitialState;

        #endregion

        public CurveDrawerManagerOptions()
        {
        }

        public Plugin Plugin
        {
            get => _plugin;
            set => _plugin = value;
        }

        public bool RollbackChangesAfterSelection
        {
            get => _rollbackChangesAfterSelection;
            set => _rollbackChangesAfterSelection = value;
        }

        /// <summary>
        /// Both object-typed properties accept any value, including null, and forward it unchanged
        /// to the callback.
        /// </summary>
        public object ToggleButtonElement
        {
            get => _toggleButtonElement;
            set
            {
                _toggleButtonElement = value;
                ToggleButtonElementChanged?.Invoke(value);
            }
        }

        public object IsUndoRedoEnabled
        {
            get => _isUndoRedoEnabled;
            set
            {
                _isUndoRedoEnabled = value;
                IsUndoRedoChanged?.Invoke(value);
            }
        }

        public bool AddSequencesManagerInitialState
        {
            get => _addSequencesManagerInitialState;
            set => _addSequencesManagerInitialState = value;
        }
    }
}
