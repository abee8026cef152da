/*
 * Builds a SQL-style WHERE clause for a data grid from two kinds of kept state: per-column value
 * lists, which become IN tests joined by AND, and one search text, which becomes a LIKE test OR-ed
 * across the searchable columns. Each public method first changes that state in its own way, then
 * rebuilds the expression from scratch and returns it. The searchable columns are the grid columns
 * minus any whose header appears in the collapsed-column list. When nothing applies, every method
 * returns an empty string.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Collections.Generic;

namespace ImportList.UI.Views.DataBaseView.ViewEntities
{
    public class EnvTableFilter
    {

        #region Fields

        /// <summary>
        /// Holds only the condition, without the leading "WHERE ". Each public method clears and
        /// rebuilds it, and FilterExpression exposes the result of the last build.
        /// </summary>
        private string _filterExpression;


        /// <summary>
        /// Each key is put verbatim inside square brackets as a column name, and its list becomes
        /// that column's IN list.
        /// </summary>
        private Dictionary<string, List<string>> _columnFilters;


        private string _searchText;

        /// <summary>
        /// These are the columns that the search text is matched against. SetSearchText replaces
        /// this list.
        /// </summary>
        private List<string> _gridColumns;

        /// <summary>
        /// The header text of each pair's column is removed from the search columns. The second
        /// item is not read here, and null means no column is excluded.
        /// </summary>
        private List<(DataGridColumn, object)> _СollapsedColumnsData;


        #endregion

        #region Constructor

        public EnvTableFilter()
        {
            _filterExpression = string.Empty;
            _gridColumns = new List<string>();
            _columnFilters = new Dictionary<string, List<string>>();
            _searchText = string.Empty;
        }

        #endregion

        #region Properties

        public string FilterExpression => _filterExpression;

        public Dictionary<string, List<string>> ColumnFilters
        {
            get => _columnFilters;
            set => _columnFilters = value;
        }

        public string SearchText
        {
            get => _searchText;
            set => _searchText = value;
        }

        public List<string> GridColumns
        {
            get => _gridColumns;
            set => _gridColumns = value;
        }

        public List<(DataGridColumn, object)> СollapsedColumnsData
        {
            get => _СollapsedColumnsData;
            set => _СollapsedColumnsData = value;
        }

        #endregion



        #region Public Methods


        /// <summary>
        /// Rebuilds the clause from the current state without changing any input, so it picks up
        /// values that were assigned directly through the properties.
        /// </summary>
        public string UpdateFiltersAndSearch()
        {

            _filterExpression = string.Empty;

            foreach (var item in _columnFilters)
            {
                if (!String.IsNullOrEmpty(_filterExpression))
                {
                    _filterExpression += $@" AND ";
                }

                // Quotes inside values are doubled and a null value becomes an empty literal, so
                // {"Type": ["A", "B's", null]} gives ([Type] IN ('A', 'B''s', '')).
                _filterExpression += $@"([{item.Key}] IN ({String.Join(", ", item.Value.Select(v => $@"'{v?.Replace("'", "''")}'"))}))";
            }


            var searchableColumns = _gridColumns;


            if (_СollapsedColumnsData !=null)
            {
                // Except matches header strings against column names and also removes duplicate
                // names from the result.
                searchableColumns = searchableColumns.Except(_СollapsedColumnsData.Select(x => x.Item1.Header.ToString())).ToList();
            }




            // The search part is added only when at least one column remains and the text is not
            // blank, so a search of "  " adds nothing.
            if (searchableColumns.Any())
            {
                if (!String.IsNullOrWhiteSpace(_searchText))
                {
                    if (!String.IsNullOrEmpty(_filterExpression))
                    {
                        _filterExpression += $@" AND ";
                    }
                    _filterExpression += $@"(";

                    var value = string.Empty;    

                    foreach (var column in searchableColumns)
                    {
                        if (!string.IsNullOrEmpty(value))
                        {
                            value += $@" OR ";
                        }

                        // With columns [Name, Code] and the search text x, this builds ([Name]
                        // LIKE '%x%' OR [Code] LIKE '%x%'), joined to any IN part with AND.
                        value += $@"[{column}] LIKE '%{_searchText.Replace("'", "''")}%'";
                   }


                    _filterExpression += value;
                    _filterExpression += $@")";
                }
            }



            var result = string.Empty;

            // With no column filters and no usable search, this returns "" instead of a bare
            // "WHERE ".
            if (!String.IsNullOrEmpty(_filterExpression))
            {
                result = $@"WHERE " + _filterExpression;
            }


            return result;
        }

        /// <summary>
        /// Passing null clears this column's filter, and does nothing if the column has no filter.
        /// Any other sequence replaces or adds the column's list, after which the whole clause is
        /// rebuilt as in UpdateFiltersAndSearch.
        /// </summary>
        public string SetColumnFilter(string columnName, IEnumerable<string>? filterValues)
        {
            _filterExpression = string.Empty;


            if (filterValues == null)
            {
                if (_columnFilters.ContainsKey(columnName))
                {
                    _columnFilters.Remove(columnName);
                }
            }
            else
            {
                if (_columnFilters.ContainsKey(columnName))
                {
                    // ToList stores a new list, so later changes to the caller's sequence do not
                    // change the filter.
                    _columnFilters[columnName] = filterValues.ToList();
                }
                else
                {
                    _columnFilters.Add(columnName, filterValues.ToList());
                }
            }




            foreach (var item in _columnFilters)
            {
                if (!String.IsNullOrEmpty(_filterExpression))
                {
                    _filterExpression += $@" AND ";
                }

                _filterExpression += $@"([{item.Key}] IN ({String.Join(", ", item.Value.Select(v => $@"'{v?.Replace("'", "''")}'"))}))";
            }


            var searchableColumns = _gridColumns;


            if (_СollapsedColumnsData != null)
            {
                searchableColumns = searchableColumns.Except(_СollapsedColumnsData.Select(x => x.Item1.Header.ToString())).ToList();
            }




            if (searchableColumns.Any())
            {
                if (!String.IsNullOrWhiteSpace(_searchText))
                {
                    if (!String.IsNullOrEmpty(_filterExpression))
                    {
                        _filterExpression += $@" AND ";
                    }
                    _filterExpression += $@"(";

                    var value = string.Empty;

                    foreach (var column in searchableColumns)
                    {
                        if (!string.IsNullOrEmpty(value))
                        {
                            value += $@" OR ";
                        }

                        value += $@"[{column}] LIKE '%{_searchText.Replace("'", "''")}%'";
                    }


                    _filterExpression += value;
                    _filterExpression += $@")";
                }
            }



            var result = string.Empty;

            if (!String.IsNullOrEmpty(_filterExpression))
            {
                result = $@"WHERE " + _filterExpression;
            }


            return result;

        }


        /// <summary>
        /// Builds the clause from the search part only. The _columnFilters dictionary is left as it
        /// is, so a later call to any other public method includes those column filters again.
        /// </summary>
        public string RemoveAllFilters()
        {
            _filterExpression = string.Empty;


            var searchableColumns = _gridColumns;


            if (_СollapsedColumnsData != null)
            {
                searchableColumns = searchableColumns.Except(_СollapsedColumnsData.Select(x => x.Item1.Header.ToString())).ToList();
            }


            if (searchableColumns.Any())
            {
                if (!String.IsNullOrWhiteSpace(_searchText))
                {
                    if (!String.IsNullOrEmpty(_filterExpression))
                    {
                        _filterExpression += $@" AND ";
                    }
                    _filterExpression += $@"(";

                    var value = string.Empty;

                    foreach (var column in searchableColumns)
                    {
                        if (!string.IsNullOrEmpty(value))
                        {
                            value += $@" OR ";
                        }

                        value += $@"[{column}] LIKE '%{_searchText.Replace("'", "''")}%'";
                    }


                    _filterExpression += value;
                    _filterExpression += $@")";
                }
            }



            var result = string.Empty;

            if (!String.IsNullOrEmpty(_filterExpression))
            {
                result = $@"WHERE " + _filterExpression;
            }


            return result;

        }




        /// <summary>
        /// The columns argument becomes _gridColumns itself, so it is the same list object and not
        /// a copy. Column filters are kept and combined with the new search.
        /// </summary>
        public string SetSearchText(string searchText, List<string> columns)
        {
            _filterExpression = string.Empty;
            _gridColumns = columns;
            _searchText = searchText;


            foreach (var item in _columnFilters)
            {
                if (!String.IsNullOrEmpty(_filterExpression))
                {
                    _filterExpression += $@" AND ";
                }

                _filterExpression += $@"([{item.Key}] IN ({String.Join(", ", item.Value.Select(v => $@"'{v?.Replace("'", "''")}'"))}))";
            }


            var searchableColumns = _gridColumns;


            if (_СollapsedColumnsData != null)
            {
                searchableColumns = searchableColumns.Except(_СollapsedColumnsData.Select(x => x.Item1.Header.ToString())).ToList();
            }



            if (searchableColumns.Any())
            {
                if (!String.IsNullOrWhiteSpace(_searchText))
                {
                    if (!String.IsNullOrEmpty(_filterExpression))
                    {
                        _filterExpression += $@" AND ";
                    }
                    _filterExpression += $@"(";

                    var value = string.Empty;

                    foreach (var column in  searchableColumns)
                    {
                        if (!string.IsNullOrEmpty(value))
                        {
                            value += $@" OR ";
                        }

                        value += $@"[{column}] LIKE '%{_searchText.Replace("'", "''")}%'";
                    }


                    _filterExpression += value;
                    _filterExpression += $@")";
                }
            }


            var result = string.Empty;

            if (!String.IsNullOrEmpty(_filterExpression))
            {
                result = $@"WHERE " + _filterExpression;
            }


            return result;


        }


        #endregion


    }

}
