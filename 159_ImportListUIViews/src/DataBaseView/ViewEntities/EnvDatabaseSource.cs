/*
 * Bindable state for one loaded database source: its file name and path, the table shown as a
 * DataView, the rows the user has selected, and a filter object. Every setter raises
 * PropertyChanged except the one for TableFilter.
 */
using ImportList.UI.Converters;
using System.Collections.ObjectModel;
using System.Data;
using System.ComponentModel;

namespace ImportList.UI.Views.DataBaseView.ViewEntities
{
    public class EnvDatabaseSource : INotifyPropertyChanged
    {

        public EnvDatabaseSource()
        {
            // The constructor replaces the collection built by the field initializer, so each
            // instance starts with an empty SelectedItems.
            _TableFilter = new EnvTableFilter();
            _SelectedItems = new ObservableCollection<DataRowView>();
        }

        ObservableCollection<DataRowView> _SelectedItems = new ObservableCollection<DataRowView>();

        /// <summary>
        /// Only replacing the whole collection raises PropertyChanged here; adding or removing rows
        /// is reported by the collection's own change events.
        /// </summary>
        public ObservableCollection<DataRowView> SelectedItems
        {
            get { return _SelectedItems; }
            set { _SelectedItems = value;
                RaisePropertyChanged("SelectedItems");
            }
        }

        string _FileName;

        public string FileName
        {
            get { return _FileName; }
            set {
                _FileName = value;
                RaisePropertyChanged("FileName");
            }
        }

        string _SrcFilePath;

        public string SrcFilePath
        {
            get { return _SrcFilePath; }
            set
            {
                _SrcFilePath = value;
                RaisePropertyChanged("SrcFilePath");
            }
        }


        DataView _TableData;

        public DataView TableData
        {
            get { return _TableData; }
            set
            {
                _TableData = value;
                RaisePropertyChanged("TableData");
            }
        }

        EnvTableFilter _TableFilter;

        /// <summary>
        /// This setter raises no notification, so a binding does not pick up a newly assigned
        /// filter object.
        /// </summary>
        public EnvTableFilter TableFilter
        {
            get { return _TableFilter; }
            set
            {
                _TableFilter = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

    }
}
