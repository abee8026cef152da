/*
 * Represents one selectable value in a column filter list and raises PropertyChanged for each
 * property so WPF bindings refresh. Each value points back to its EnvColumnHeaderData, whose
 * ListOfColumnValues holds it and its siblings. When an item flagged SelectAll has its IsSelected
 * changed, the new state is pushed to every sibling after the first entry. New values start
 * selected.
 */
using System.Linq;
using System.ComponentModel;

namespace ImportList.UI.Views.DataBaseView.ViewEntities
{
    public class EnvColumnValue : INotifyPropertyChanged
    {
        private bool _isSelected = true;
        private bool _selectAll = false;
        private bool _emptyValue = false;
        private string _value;

        private EnvColumnHeaderData _parentHeader;

        public EnvColumnValue()
        { }


        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
                // This runs after the notification, so bindings see this item's own change before
                // its siblings are updated. It runs on every set, even when the value did not
                // change.
                ManageSelectAllItems();
            }
        }
        public bool SelectAll
        {
            get => _selectAll;
            set
            {
                _selectAll = value;
                NotifyPropertyChanged("SelectAll");
            }
        }
        public bool EmptyValue
        {
            get => _emptyValue;
            set
            {
                _emptyValue = value;
                NotifyPropertyChanged("EmptyValue");
            }
        }
        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                NotifyPropertyChanged("Value");
            }
        }

        public EnvColumnHeaderData ParentHeader
        {
            get => _parentHeader;
            set => _parentHeader = value;
        }


        /// <summary>
        /// Xử lý chọn'Select All' để tích vào tất cả các giá trị khác
        /// </summary>
        private void ManageSelectAllItems()
        {
            // Only an item flagged SelectAll cascades, and its ParentHeader must be set or the
            // loop throws. Siblings normally have SelectAll false, so their own setters stop here.
            if (SelectAll)
            {
                if (IsSelected)
                {
                    // Skip(1) leaves the first entry untouched, and that is where this loop
                    // expects the Select All item itself to sit.
                    foreach (EnvColumnValue columnValueRvt in ParentHeader.ListOfColumnValues.Skip(1))
                    {
                        columnValueRvt.IsSelected = true;
                    }
                }
                else
                {
                    foreach (EnvColumnValue columnValueRvt in ParentHeader.ListOfColumnValues.Skip(1))
                    {
                        columnValueRvt.IsSelected = false;
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }


    }
}
