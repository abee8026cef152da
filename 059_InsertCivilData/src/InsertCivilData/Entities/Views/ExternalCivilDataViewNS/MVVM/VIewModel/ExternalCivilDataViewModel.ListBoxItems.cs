using System.Collections.ObjectModel;
using System.ComponentModel;
using InsertCivilData.Entities.MainViewItemNS;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    /// <summary>
    /// The window's rows of linked civil files and their elements, as 101's copy of this view model holds
    /// them (ViewModelManager hands them to the link elements, the deleter and the reloader).
    /// </summary>
    internal partial class ExternalCivilDataViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<ViewItem> _listBoxItems = new ObservableCollection<ViewItem>();

        public ObservableCollection<ViewItem> ListBoxItems
        {
            get => _listBoxItems;
            set
            {
                _listBoxItems = value;
                OnPropertyChanged("ListBoxItems");
            }
        }
    }
}
