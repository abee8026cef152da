/*
 * Holds the state of one data-grid column header: the sort, filter and active flags, the planting
 * parameters the column can map to with the chosen one, and the list of filter values shown for
 * the column. Whenever the value list is built, it has a select-all entry first, then the column's
 * distinct, non-empty, trimmed values in sorted order, then an entry for empty cells last. The
 * constructors build this list from the source's data. The update methods rebuild it after a value
 * is renamed or a new view arrives. Most property setters raise PropertyChanged so bound controls
 * refresh.
 */
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.ViewEntities
{
    public class EnvColumnHeaderData : INotifyPropertyChanged
    {
        private bool sort = false;
        private bool filter = false;
        private bool active = false;
        private string columnName = string.Empty;
        private ObservableCollection<EnvPlantingParameter> parameters;
        private EnvPlantingParameter selectedParameter;
        private ObservableCollection<EnvColumnValue> listOfColumnValues;
        private EnvDatabaseSource currentDbSource;
        private bool firstAfterReload = false;



        /// <summary>
        /// The full constructor copies the flags, the parameter list and the selected parameter,
        /// then builds the value list from the source's DataView. Enumerating a DataView yields
        /// only the rows visible through it, so rows hidden by the view's filter are left out. With
        /// no source, or no TableData, the list stays null.
        /// </summary>
        public EnvColumnHeaderData(string name, bool sort, bool filter, bool active , ObservableCollection<EnvPlantingParameter> srcParameters, EnvPlantingParameter selected, EnvDatabaseSource currentDbSource)
        {
            this.columnName = name;
            this.sort = sort;
            this.filter = filter;
            this.active = active;

            this.parameters = srcParameters;
            this.selectedParameter = selected;

            this.currentDbSource = currentDbSource;
            this.firstAfterReload = false;
            if (currentDbSource != null) 
            {               
                if (currentDbSource.TableData != null) 
                {
                    var listfromtable = new List<EnvColumnValue>();
                    listfromtable.Add(new EnvColumnValue() { Value = "-" + LocalizationHelper.Localize(StringLookup.ke(726358106)) + "-", SelectAll = true, ParentHeader = this });
                    // Example: cell texts "b", "a", "" and "a" give distinct "b", "a" and "", then
                    // "" is dropped, leaving "a" and "b" after sorting. Distinct runs before Trim,
                    // so "a" and "a " both survive as two separate "a" entries.
                    listfromtable.AddRange(currentDbSource.TableData.Cast<DataRowView>().Where(o => o != null).Select(o => o[name].ToString()).Distinct().Where(o => !string.IsNullOrEmpty(o)).Select(o => o.Trim()).OrderBy(o => o).Select(o => new EnvColumnValue() { Value = o, ParentHeader = this }).ToList());
                    listfromtable.Add(new EnvColumnValue() { Value = "-" + LocalizationHelper.Localize(StringLookup.ke(726358143)) + "-", EmptyValue = true, ParentHeader = this });
                    ListOfColumnValues = new ObservableCollection<EnvColumnValue>(listfromtable );

                }

            }
        }


        /// <summary>
        /// The short constructor leaves all flags false and no parameter selected. It reads values
        /// from the Rows collection of the DataTable behind the view rather than from the view
        /// itself, so rows hidden by the view's filter still add their values.
        /// </summary>
        public EnvColumnHeaderData(string name, ObservableCollection<EnvPlantingParameter> srcParameters, EnvDatabaseSource currentDbSource)
        {
            this.columnName = name;
            this.parameters = srcParameters;
            this.currentDbSource = currentDbSource;
            this.firstAfterReload = false;
            if (currentDbSource != null)
            {                
                if (currentDbSource.TableData != null)
                {
                    var listfromtable = new List<EnvColumnValue>();
                    listfromtable.Add(new EnvColumnValue() { Value = "-"+ LocalizationHelper.Localize(StringLookup.ke(726358106)) + "-", SelectAll = true, ParentHeader = this });
                    listfromtable.AddRange(currentDbSource.TableData.Table.Rows.Cast<DataRow>().Select(o => o[name].ToString()).Distinct().Where(o => !string.IsNullOrEmpty(o)).Select(o => o.Trim()).OrderBy(o => o).Select(o => new EnvColumnValue() { Value = o, ParentHeader = this }).ToList());
                    listfromtable.Add(new EnvColumnValue() { Value = "-" + LocalizationHelper.Localize(StringLookup.ke(726358143)) + "-", EmptyValue = true, ParentHeader = this });
                    ListOfColumnValues = new ObservableCollection<EnvColumnValue>(listfromtable);
                }

            }
        }
        public bool IsSortChecked { get => sort; 
            set { sort = value; clPropertyChanged(StringLookup.ke(726351100)); } }
        public bool IsFilterChecked { get => filter; set { filter = value; clPropertyChanged(StringLookup.ke(726351080)); } }
        public bool IsActiveColumn { get => active; set { active = value; clPropertyChanged(StringLookup.ke(726351058)); } }
        public ObservableCollection<EnvPlantingParameter> Parameters { get => parameters; set { parameters = value; clPropertyChanged(StringLookup.ke(726344540)); } }
        public EnvPlantingParameter SelectedParameter { get => selectedParameter; 
            set { selectedParameter = value; clPropertyChanged(StringLookup.ke(726351165)); } }

        public string ColumnName { get => columnName; set { columnName = value; clPropertyChanged(StringLookup.ke(726351141)); } }
        public ObservableCollection<EnvColumnValue> ListOfColumnValues { get => listOfColumnValues; set { listOfColumnValues = value; clPropertyChanged(StringLookup.ke(726351124)); } }
        /// <summary>
        /// Unlike the other properties, ParentSource and FirstAfterReload raise no change
        /// notification. Both constructors reset FirstAfterReload to false.
        /// </summary>
        public EnvDatabaseSource ParentSource { get => currentDbSource; set => currentDbSource = value; }
        public bool FirstAfterReload { get => firstAfterReload; set => firstAfterReload = value; }

        /// <summary>
        /// Renames the first entry whose Value equals oldValue, then rebuilds the list around fresh
        /// marker entries. Entries that now share a value collapse to the first one, keeping that
        /// entry's selection state, and the result is re-sorted. Example: [All, "a", "b", Empty]
        /// with "b" renamed to "a" becomes [All, "a", Empty].
        /// </summary>
        public void UpdateSpecificFilterColumnValue(string oldValue, string newValue)
        {
            var value = ListOfColumnValues.Where(o => o.Value == oldValue);
            if (value.Any())
            {
                value.First().Value = newValue;
            }
            var newListOfColumnValues = new List<EnvColumnValue>();
            newListOfColumnValues.Add(new EnvColumnValue() { Value = "-" + LocalizationHelper.Localize(StringLookup.ke(726358106)) + "-", SelectAll = true, ParentHeader = this });
            // Skip(1) and Take(Count - 2) drop the old first and last entries, which relies on the
            // list having been built with the select-all and empty markers at its two ends.
            var listTrimmed = ListOfColumnValues.Skip(1).Take(ListOfColumnValues.Count - 2).GroupBy(o => o.Value).Select(o => o.First()).OrderBy(o => o.Value).ToList();
            newListOfColumnValues.AddRange(listTrimmed);
            newListOfColumnValues.Add(new EnvColumnValue() { Value = "-" + LocalizationHelper.Localize(StringLookup.ke(726358143)) + "-", EmptyValue = true });
            ListOfColumnValues = new ObservableCollection<EnvColumnValue>(newListOfColumnValues);
        }
        /// <summary>
        /// Rebuilds the value list from the given view and column name, which need not match this
        /// header's ColumnName. A null view leaves the current list untouched.
        /// </summary>
        public void UpdateAllFilterColumnValues(string columnName, DataView currentDataView)
        {
            if (currentDataView != null)
            {               
                var listfromtable = new List<EnvColumnValue>();
                listfromtable.Add(new EnvColumnValue() { Value = "-" + LocalizationHelper.Localize(StringLookup.ke(726358106)) + "-", SelectAll = true, ParentHeader = this });
                listfromtable.AddRange(currentDataView.Cast<DataRowView>().Where(o => o != null).Select(o => o[columnName].ToString()).Distinct().Where(o => !string.IsNullOrEmpty(o)).Select(o => o.Trim()).OrderBy(o => o).Select(o => new EnvColumnValue() { Value = o, ParentHeader = this }).ToList());
                listfromtable.Add(new EnvColumnValue() { Value = "-" + LocalizationHelper.Localize(StringLookup.ke(726358143)) + "-", EmptyValue = true, ParentHeader = this });
                ListOfColumnValues = new ObservableCollection<EnvColumnValue>(listfromtable);

            }

        }
        /// <summary>
        /// Swaps in a new parameter list while keeping the selection by name. It picks the
        /// parameter with the same Name, otherwise the first one enabled in the UI, otherwise the
        /// first in the list, or null if the list is empty. When nothing is selected the call does
        /// nothing and does not even replace the list. The field is assigned directly, so no
        /// Parameters change is raised.
        /// </summary>
        public void UpdateParametersList(ObservableCollection<EnvPlantingParameter> srcParameters)
        {
            if (SelectedParameter != null) 
            {
                var name = SelectedParameter.Name;
                parameters = srcParameters;
                var newParameter = parameters.Where(o => o.Name.Equals(name))?.FirstOrDefault();
                if (newParameter != null)
                {
                    SelectedParameter = newParameter;  
                    
                }
                else 
                {
                    var newParameter2 = parameters.Where(o => o.IsEnabledInUI)?.FirstOrDefault();
                    if (newParameter2 != null)
                    {
                        SelectedParameter = newParameter2;
                    }
                    else
                        SelectedParameter = parameters.FirstOrDefault();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name. The setters pass names obtained from
        /// StringLookup.
        /// </summary>
        void clPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
