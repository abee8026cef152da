/*
 * A selectable entry in one column's list of values, raising change notifications so a bound check
 * box and this object stay in step. An entry flagged SelectAll acts as the master switch: setting
 * its IsSelected pushes the same state onto every entry of ParentHeader.ListOfColumnValues after
 * the first. The select-all entry is therefore expected to sit first in that list, and
 * ParentHeader must be set before its IsSelected changes.
 */
using Autodesk.Revit.DB;
using ImportList.UI.Converters;
using ImportList.UI.Views.TreeList;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;

namespace ImportList.UI.Views.DataBaseView.ViewEntities
{
    public class EnvColumnValue : INotifyPropertyChanged
    {
        string _Value;

        public EnvColumnValue()
        {
        }

        /// <summary>
        /// New entries start checked, so all values are included until the user unchecks some.
        /// </summary>
        bool _IsSelected = true;

        public bool IsSelected {
            get { return _IsSelected; }
            set
            {
                _IsSelected = value;
                RaisePropertyChanged("IsSelected");
                // The cascade runs after this entry's own notification, so the master check box
                // updates before its siblings do.
                RaisePropertyChanged();
            }
        }

        bool _SelectAll = false;

        public bool SelectAll { 
            get { return _SelectAll; }
            set
            {
                _SelectAll = value;
                RaisePropertyChanged("SelectAll");
            }
        }

        bool _EmptyValue = false;

        public bool EmptyValue
        {
            get { return _EmptyValue; }
            set
            {
                _EmptyValue = value;
                RaisePropertyChanged("EmptyValue");
            }
        }

        public string Value
        {
            get { return _Value; }
            set
            {
                _Value = value;
                RaisePropertyChanged("Value");
            }
        }

        EnvColumnHeaderData _ParentHeader;

        public EnvColumnHeaderData ParentHeader
        {
            get { return _ParentHeader; }
            set { _ParentHeader = value; }
        }


        /// <summary>
        /// Copies this entry's IsSelected to all entries after the first, but only when SelectAll
        /// is true. For example, with [All, A, B], unchecking All sets A and B to false. Each
        /// assignment goes through their setter and raises their own notification.
        /// </summary>
        private void RaisePropertyChanged()
        {
            if (SelectAll)
            {
                if (IsSelected) 
                {
                    foreach (var columnValue in ParentHeader.ListOfColumnValues.Skip(1))
                    {
                        columnValue.IsSelected = true;
                    }
                }
                else
                {
                    foreach (var columnValue in ParentHeader.ListOfColumnValues.Skip(1))
                    {
                        columnValue.IsSelected = false;
                    }
                }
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
