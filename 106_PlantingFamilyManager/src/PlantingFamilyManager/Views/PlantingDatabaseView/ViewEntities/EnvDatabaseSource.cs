/*
 * Describes one loaded database source: its file name and path, the DataView of its table shown in
 * the grid, a filter object, and the rows currently selected. The setters for the selection, name,
 * path and data raise PropertyChanged so bindings refresh, while the TableFilter setter does not.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.ViewEntities
{
    public class EnvDatabaseSource : INotifyPropertyChanged
    {
        private string fileName;
        private string srcFilePath;
        private DataView tableData;
        private EnvTableFilter tableFilter;

        /// <summary>
        /// The selection collection is created here and again in the constructor, so it is empty
        /// but not null after construction.
        /// </summary>
        private ObservableCollection<DataRowView> selectedItems = new ObservableCollection<DataRowView>();

        public EnvDatabaseSource() 
        {
            TableFilter = new EnvTableFilter();
            SelectedItems = new ObservableCollection<DataRowView>();
        }

        public ObservableCollection<DataRowView> SelectedItems { get { return selectedItems; } set { selectedItems = value; clPropertyChanged(StringLookup.ke(726351293)); } }
        public string FileName { get => fileName; set { fileName = value; clPropertyChanged(StringLookup.ke(726351273)); } }
        public string SrcFilePath { get => srcFilePath; set { srcFilePath = value; clPropertyChanged(StringLookup.ke(726351258)); } }
        /// <summary>
        /// EnvColumnHeaderData reads this view, or the table behind it, to build its filter value
        /// lists.
        /// </summary>
        public DataView TableData { get => tableData; set { tableData = value; clPropertyChanged(StringLookup.ke(726351240)); } }
        public EnvTableFilter TableFilter { get => tableFilter; set => tableFilter = value; }

        public event PropertyChangedEventHandler PropertyChanged;
        private void clPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
