using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.Interfaces;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels
{
    /// <summary>
    /// Base of the manager window's tabs (families, planting groups): its header, its edit mode,
    /// and the events by which a tab asks the main view model to close the window, to enable or
    /// disable it, or to reread the planting families of the document.
    /// </summary>
    public abstract class TabViewModelBase : INotifyPropertyChanged, IDataLoadable
    {
        protected bool isEditMode;
        private string _header;

        public event PropertyChangedEventHandler PropertyChanged;
        public event Action RequestClose;
        public event Action EnableForm;
        public event Action DisableForm;
        public event Action EditModeChanged;
        public event Action UpdateAllSymbolsFromDocument;

        public string Header
        {
            get { return _header; }
            set { _header = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Setting a new value tells the main view model, which allows switching tabs only while no
        /// tab is in edit mode.
        /// </summary>
        public bool IsEditMode
        {
            get { return isEditMode; }
            set
            {
                if (isEditMode == value)
                {
                    return;
                }
                isEditMode = value;
                OnPropertyChanged();
                EditModeChanged?.Invoke();
            }
        }

        /// <summary>
        /// Set once LoadData has run through this base.
        /// </summary>
        public bool IsDataLoaded { get; protected set; }

        public abstract void InitializeData();

        public abstract void LoadData();

        public abstract void Finish();

        public abstract void Closing();

        protected abstract bool CheckIfUnsavedDataExists();

        protected abstract void OnSaveChanges();

        protected abstract void OnBackChanges();

        protected abstract void OnEditApply();

        protected abstract void OnCreateNew();

        protected void RequestCloseInvoke()
        {
            RequestClose?.Invoke();
        }

        protected void EnableFormInvoke()
        {
            EnableForm?.Invoke();
        }

        protected void DisableFormInvoke()
        {
            DisableForm?.Invoke();
        }

        protected void UpdateAllFamilySymbols()
        {
            UpdateAllSymbolsFromDocument?.Invoke();
        }

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
