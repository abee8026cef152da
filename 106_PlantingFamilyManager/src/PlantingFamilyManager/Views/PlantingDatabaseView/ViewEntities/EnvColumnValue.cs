/*
 * One entry in a column header's filter list. It holds a value text, flags that mark it as the
 * select-all or the empty-cells entry, and a selection state. Checking or unchecking the
 * select-all entry pushes the same state to every other entry in the parent header's list.
 */
using System.ComponentModel;
using System.Linq;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.ViewEntities
{
    public class EnvColumnValue : INotifyPropertyChanged
    {
        /// <summary>
        /// New entries start selected, so a freshly built filter list has every entry checked.
        /// </summary>
        private bool isSelected = true;
        private bool selectAll = false;
        private bool isEmpty = false;
        private string value;
        private EnvColumnHeaderData parentHeader;
        public EnvColumnValue() 
        { 

        
        }


        public bool IsSelected { get => isSelected; 
            set { isSelected = value; clPropertyChanged(StringLookup.ke(726351227));
                UpdateOnSelectAll();
            } }
        public bool SelectAll { get => selectAll; 
            set { selectAll = value; clPropertyChanged(StringLookup.ke(726351210)); } }
        public bool EmptyValue { get => isEmpty; 
            set { isEmpty = value; clPropertyChanged(StringLookup.ke(726351194)); } }
        public string Value { get => value; 
            set { this.value = value; clPropertyChanged(StringLookup.ke(726351177)); } }
        public EnvColumnHeaderData ParentHeader { get => parentHeader; 
            set => parentHeader = value; }

        /// <summary>
        /// Acts only on the select-all entry and needs ParentHeader and its list to be set. Setting
        /// each other entry's IsSelected calls this method again for that entry, but it returns at
        /// once because that entry's SelectAll is false.
        /// </summary>
        void UpdateOnSelectAll()
        {
            if (SelectAll)
            {
                if (IsSelected)
                {
                    foreach (var value in ParentHeader.ListOfColumnValues.Skip(1))
                    {
                        value.IsSelected = true;
                    }
                }
                else
                {
                    foreach (var value in ParentHeader.ListOfColumnValues.Skip(1))
                    {
                        value.IsSelected = false;
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void clPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
