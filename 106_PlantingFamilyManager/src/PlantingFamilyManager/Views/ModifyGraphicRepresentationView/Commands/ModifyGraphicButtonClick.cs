/*
 * Command that runs a parameterless action and reports an enabled state that is fixed at
 * construction.
 */
using System;
using System.Windows.Input;

namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.Commands
{
    public class ModifyGraphicButtonClick : ICommand
    {
        #region Property members and Indexers
        private Action _action;
        private bool _canExecute;
        #endregion Property members and Indexers

        #region Constructer
        public ModifyGraphicButtonClick(Action action, bool canExecute)
        {
            _action = action;
            _canExecute = canExecute;
        }

        #endregion Constructer

        #region ICommand implementation

        /// <summary>
        /// Nothing in this class raises it, so bound controls keep the CanExecute value they first
        /// read.
        /// </summary>
        public event EventHandler CanExecuteChanged;
        
        public bool CanExecute(object parameter)
        {
            return _canExecute;
        }
        public void Execute(object parameter)
        {
            // The command parameter is ignored.
            _action();
        }

        #endregion ICommand implementation
    }
}
