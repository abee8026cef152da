/*
 * Holds one loaded database file for binding: its name and path, its rows as a DataView, the rows
 * the user has selected, and a table filter. Every property except TableFilter raises
 * PropertyChanged when set.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;

namespace ImportList.UI.Views.DataBaseView.ViewEntities
{
    public class EnvDatabaseSource : INotifyPropertyChanged
    {

        private string _fileName;
        private string _srcFilePath;
        private DataView _tableData;
        private ObservableCollection<DataRowView> _selectedItems = new ObservableCollection<DataRowView>();
        private EnvTableFilter _tableFilter;


        public EnvDatabaseSource()
        {
            // The filter is created here, so it is never null at start. Its setter raises no
            // notification, so bindings keep showing the old filter if it is replaced.
            _tableFilter = new EnvTableFilter();
            _selectedItems = new ObservableCollection<DataRowView>();
        }

        /// <summary>
        /// Replacing the whole collection notifies bindings. Adding or removing rows is reported by
        /// ObservableCollection's own events instead.
        /// </summary>
        public ObservableCollection<DataRowView> SelectedItems
        {
            get => _selectedItems;
            set
            {
                _selectedItems = value;
                NotifyPropertyChanged("SelectedItems");
            }
        }
        public string FileName
        {
            get => _fileName;
            set
            {
                _fileName = value;
                NotifyPropertyChanged("FileName");
            }
        }
        public string SrcFilePath
        {
            get => _srcFilePath;
            set
            {
                _srcFilePath = value;
                NotifyPropertyChanged("SrcFilePath");
            }
        }
        public DataView TableData
        {
            get => _tableData;
            set
            {
                _tableData = value;
                NotifyPropertyChanged("TableData");
            }
        }
        public EnvTableFilter TableFilter
        {
            get => _tableFilter;
            set => _tableFilter = value;
        }


        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string pName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pName));
        }
    }
}
