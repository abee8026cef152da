/*
 * Holds the state of one column header over tabular data: sort, filter and active flags, a
 * parameter chosen from a shared list, and the list of filter choices. Whenever that list is
 * built, it has the same shape: a select-all entry, then the column's distinct, non-empty, trimmed
 * values in sorted order, then an empty-value entry. UpdateSpecificFilterColumnValue relies on
 * this shape to strip the two end entries and rebuild them. Changes that a view binds to are
 * reported through PropertyChanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
namespace ImportList.UI.Views.DataBaseView.ViewEntities
{
    public class EnvColumnHeaderData : INotifyPropertyChanged
    {
        private bool _IsSortChecked = false;
        private bool _IsFilterChecked = false;
        private bool _IsActiveColumn = false;
        private string _ColumnName = string.Empty;
        /// <summary>
        /// Shared list supplied by the caller; UpdateParametersList picks SelectedParameter from
        /// this list again after the list is replaced.
        /// </summary>
        private ObservableCollection<EnvPlantingParameter> _Parameters;
        private EnvPlantingParameter _SelectedParameter = null;
        private ObservableCollection<EnvColumnValue> _ListOfColumnValues;
        private EnvDatabaseSource _ParentSource;
        private bool _FirstAfterReload = false;
        /// <summary>
        /// Reads every row of the underlying DataTable through TableData.Table, so rows the view
        /// hides still add values. If the source or its TableData is null, the flags stay false and
        /// ListOfColumnValues stays null.
        /// </summary>
        public EnvColumnHeaderData(string name, ObservableCollection<EnvPlantingParameter> srcParameters, EnvDatabaseSource currentDbSource)
        {
            _ColumnName = name;
            _Parameters = srcParameters;
            _ParentSource = currentDbSource;
            _FirstAfterReload = false;
            if (currentDbSource == null || currentDbSource.TableData == null)
                return;
            var list1 = new List<EnvColumnValue>()
            {
        new EnvColumnValue()
        {
          Value = "<" + Localizer.Translate(StringTable.fg(-790618160)) + ">",
          SelectAll = true,
          ParentHeader =  this
        }
            };
            // Cells are converted with ToString, deduplicated, cleared of null or empty strings,
            // trimmed and sorted with the default culture-aware comparer; for example, rows "B",
            // "A", "B", "" give A, B.
            list1.AddRange(currentDbSource.TableData.Table.Rows.Cast<DataRow>().Select(row => row[name].ToString()).Distinct().Where(obj => !string.IsNullOrEmpty(obj)).Select(obj => obj.Trim()).OrderBy(str => str).Select(value => new EnvColumnValue()
            {
                Value = value,
                ParentHeader = this
            }).ToList());
            var list2 = list1;
            // The empty-value entry is appended after the sorted values, so the list reads
            // select-all, values, empty-value.
            list2.Add(new EnvColumnValue()
            {
                Value = "<" + Localizer.Translate(StringTable.fg(-790618121)) + ">",
                EmptyValue = true,
                ParentHeader = this
            });
            ListOfColumnValues = new ObservableCollection<EnvColumnValue>(list2);
        }
        /// <summary>
        /// Unlike the other constructor, this one iterates TableData itself as DataRowView items,
        /// so only the rows the view currently exposes are read, and DBNull cells are skipped
        /// before conversion.
        /// </summary>
        public EnvColumnHeaderData(string name, bool sort, bool filter, bool active, ObservableCollection<EnvPlantingParameter> srcParameters, EnvPlantingParameter selected, EnvDatabaseSource currentDbSource)
        {
            this._ColumnName = name;
            this._IsSortChecked = sort;
            this._IsFilterChecked = filter;
            this._IsActiveColumn = active;
            this._Parameters = srcParameters;
            this._SelectedParameter = selected;
            this._ParentSource = currentDbSource;
            this._FirstAfterReload = false;
            if (currentDbSource == null || currentDbSource.TableData == null)
                return;
            var list1 = new List<EnvColumnValue>()
            {
        new EnvColumnValue()
        {
          Value = "<" + Localizer.Translate(StringTable.fg(-790618160)) + ">",
          SelectAll = true,
          ParentHeader =  this
        }
            };
            list1.AddRange(currentDbSource.TableData.Cast<DataRowView>().Where(obj => obj[name].GetType() != typeof(System.DBNull)).Select(row => row[name].ToString()).Distinct().Where(obj => !string.IsNullOrEmpty(obj)).Select(obj => obj.Trim()).OrderBy(str => str).Select(value => new EnvColumnValue()
            {
                Value = value,
                ParentHeader = this
            }).ToList());
            var list2 = list1;
            list2.Add(new EnvColumnValue()
            {
                Value = "<" + Localizer.Translate(StringTable.fg(-790618121)) + ">",
                EmptyValue = true,
                ParentHeader = this
            });
            ListOfColumnValues = new ObservableCollection<EnvColumnValue>(list2);
        }
        /// <summary>
        /// Each flag setter stores the value and raises PropertyChanged with a name taken from
        /// StringTable, even when the value has not changed.
        /// </summary>
        public bool IsSortChecked
        {
            get => _IsSortChecked;
            set
            {
                _IsSortChecked = value;
                OnPropertyChanged(StringTable.fg(-790620693));
            }
        }
        public bool IsFilterChecked
        {
            get => _IsFilterChecked;
            set
            {
                _IsFilterChecked = value;
                OnPropertyChanged(StringTable.fg(-790620729));
            }
        }
        public bool IsActiveColumn
        {
            get => _IsActiveColumn;
            set
            {
                _IsActiveColumn = value;
                OnPropertyChanged(StringTable.fg(-790620719));
            }
        }
        public ObservableCollection<EnvPlantingParameter> Parameters
        {
            get => _Parameters;
            set
            {
                _Parameters = value;
                OnPropertyChanged(StringTable.fg(-790620758));
            }
        }
        public EnvPlantingParameter SelectedParameter
        {
            get => _SelectedParameter;
            set
            {
                _SelectedParameter = value;
                OnPropertyChanged(StringTable.fg(-790620741));
            }
        }
        public string ColumnName
        {
            get => _ColumnName;
            set
            {
                _ColumnName = value;
                OnPropertyChanged(StringTable.fg(-790620781));
            }
        }
        public ObservableCollection<EnvColumnValue> ListOfColumnValues
        {
            get => _ListOfColumnValues;
            set
            {
                _ListOfColumnValues = value;
                OnPropertyChanged(StringTable.fg(-790620576));
            }
        }
        /// <summary>
        /// ParentSource and FirstAfterReload are plain stored values; setting them raises no change
        /// notice.
        /// </summary>
        public EnvDatabaseSource ParentSource
        {
            get => _ParentSource;
            set => _ParentSource = value;
        }
        public bool FirstAfterReload
        {
            get => _FirstAfterReload;
            set => _FirstAfterReload = value;
        }
        /// <summary>
        /// Renames the first entry whose Value equals oldValue, keeping that object and its other
        /// state, then rebuilds the list around it. When no entry matches, nothing is renamed, but
        /// the list is still rebuilt.
        /// </summary>
        public void UpdateSpecificFilterColumnValue(string oldValue, string newValue)
        {
            var source = ListOfColumnValues.Where(obj => obj.Value == oldValue);
            if (source.Any())
                source.First().Value = newValue;
            // Both end entries are created anew here, so any state held on the old select-all and
            // empty-value entries is not carried over.
            var list = new List<EnvColumnValue>()
            {
        new EnvColumnValue()
        {
          Value = "<" + Localizer.Translate(StringTable.fg(-790618160)) + ">",
          SelectAll = true
        }
            };
            // Skip(1) and Take(Count - 2) drop the old end entries; with 5 entries, for example,
            // the 3 middle ones remain. GroupBy keeps the first entry for each Value, so renaming
            // B to A in A, B, C merges them into A, C.
            list.AddRange(ListOfColumnValues.Skip(1).Take(ListOfColumnValues.Count - 2).GroupBy(obj => obj.Value).Select(obj => obj.First()).OrderBy(obj => obj.Value).ToList());
            list.Add(new EnvColumnValue()
            {
                Value = "<" + Localizer.Translate(StringTable.fg(-790618121)) + ">",
                EmptyValue = true
            });
            // Assigning a new collection rather than editing the old one makes the setter raise a
            // change notice for the whole list.
            ListOfColumnValues = new ObservableCollection<EnvColumnValue>(list);
        }
        /// <summary>
        /// Rebuilds the choices from the rows visible in the given view, for the column named by
        /// columnName rather than by ColumnName. A null view leaves the current list untouched.
        /// </summary>
        public void UpdateAllFilterColumnValues(string columnName, DataView currentDataView)
        {
            if (currentDataView == null)
                return;
            var list = new List<EnvColumnValue>()
            {
        new EnvColumnValue()
        {
          Value = "<" + Localizer.Translate(StringTable.fg(-790618160)) + ">",
          SelectAll = true,
          ParentHeader =  this
        }
            };
            // Cells whose ToString is empty are dropped first; this includes DBNull, whose
            // ToString returns an empty string.
            list.AddRange(currentDataView.Cast<System.Data.DataRowView>().Where(obj => !string.IsNullOrEmpty(obj[columnName].ToString())).Select(row => row[columnName].ToString()).Distinct().Where(obj => !string.IsNullOrEmpty(obj)).Select(obj => obj.Trim()).OrderBy(str => str).Select(value => new EnvColumnValue()
            {
                Value = value,
                ParentHeader = this
            }).ToList());
            list.Add(new EnvColumnValue()
            {
                Value = "<" + Localizer.Translate(StringTable.fg(-790618121)) + ">",
                EmptyValue = true,
                ParentHeader = this
            });
            this.ListOfColumnValues = new ObservableCollection<EnvColumnValue>(list);
        }
        /// <summary>
        /// Replaces Parameters and reselects by fallback: a parameter with the old selection's
        /// name, else the first with IsPlanting set, else the first in the list, else null for an
        /// empty list. When nothing is selected, the method returns at once and Parameters is not
        /// replaced.
        /// </summary>
        public void UpdateParametersList(ObservableCollection<EnvPlantingParameter> srcParameters)
        {
            if (this.SelectedParameter == null)
                return;
            string parName = this.SelectedParameter.Name;
            // The property is set, so a change notice is raised for Parameters as well as
            // SelectedParameter.
            this.Parameters = srcParameters;
            var newSelectedPar = this._Parameters.Where(par => par.Name == parName).FirstOrDefault();
            if (newSelectedPar != null)
            {
                this.SelectedParameter = newSelectedPar;
                return;
            }
            var plantingPar = this._Parameters.Where(par => par.IsPlanting).FirstOrDefault();
            if (plantingPar != null)
            {
                this.SelectedParameter = plantingPar;
                return;
            }
            this.SelectedParameter = this._Parameters.FirstOrDefault();
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the handler to a local before the null check, so an unsubscribe between the check
        /// and the call cannot leave a null delegate to invoke.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
                propertyChanged((object)this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
