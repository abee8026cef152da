/*
 * Turns per-column value filters and a free-text search into one filter string that starts with
 * "WHERE ", or into an empty string when nothing applies. Each column filter becomes a "[Column]
 * IN ('v1','v2')" term, and these terms are joined by AND. The search becomes a parenthesised OR
 * of LIKE tests over the grid columns, leaving out any collapsed ones. Each public builder first
 * updates the shared state (column filters, search text, grid columns) and then rebuilds the whole
 * expression from scratch, so the result reflects all state held at that moment. Single quotes in
 * values and in the search text are doubled before quoting.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.ViewEntities
{
    public class EnvTableFilter
    {
        /// <summary>
        /// Holds the last built clause without the "WHERE " prefix; every builder empties it before
        /// rebuilding.
        /// </summary>
        private string _filterExpression;
        /// <summary>
        /// Maps a column name to the values accepted for that column; a column with no entry is not
        /// filtered.
        /// </summary>
        private Dictionary<string, List<string>> _columnFilters;
        private string _searchText;
        private List<string> _gridColumns;
        /// <summary>
        /// Lists the columns left out of the search, each paired with a second value. The
        /// constructor leaves it null, and null keeps every grid column searchable.
        /// </summary>
        private List<(System.Windows.Controls.DataGridColumn, object)> _СollapsedColumnsData;

        public EnvTableFilter()
        {
            _filterExpression = string.Empty;
            _gridColumns = new List<string>();
            _columnFilters = new Dictionary<string, List<string>>();
            _searchText = string.Empty;
        }
        public string FilterExpression => _filterExpression;
        /// <summary>
        /// The setter replaces the dictionary instance; the change shows up only at the next
        /// builder call.
        /// </summary>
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
        public List<(System.Windows.Controls.DataGridColumn, object)> СollapsedColumnsData
        {
            get => _СollapsedColumnsData;
            set => _СollapsedColumnsData = value;
        }

        /// <summary>
        /// Rebuilds the filter from the current state without changing that state. Example:
        /// ColumnFilters {Type: ["A", "O'Brien"]}, search "pine", columns Name and Type, nothing
        /// collapsed, gives WHERE [Type] IN ('A','O''Brien') AND (CONVERT(Name, 'System.String')
        /// like '%pine%' OR CONVERT(Type, 'System.String') like '%pine%').
        /// </summary>
        public string UpdateFiltersAndSearch()
        {
            _filterExpression = string.Empty;
            foreach (var colFilter in _columnFilters)
            {
                if (!string.IsNullOrEmpty(_filterExpression))
                    _filterExpression += " AND ";
                // A null value comes out of x?.Replace as null and interpolates as nothing, so it
                // becomes ''.
                _filterExpression += $"[{colFilter.Key}] IN ({string.Join(",", colFilter.Value.Select(x => $"'{x?.Replace("'", "''")}'"))})";
            }

            IEnumerable<string> searchableColumns = _gridColumns;

            if (_СollapsedColumnsData != null)
            {
                // Except drops collapsed columns, matched by their SortMemberPath, and also
                // removes duplicate names from the result.
                searchableColumns = _gridColumns.Except(_СollapsedColumnsData.Select(c => c.Item1.SortMemberPath));
            }

            // The search part is skipped when no column remains or when the text is empty or
            // whitespace, leaving only the column filters.
            if (searchableColumns.Any())
            {
                if (!string.IsNullOrWhiteSpace(_searchText))
                {
                    if (!string.IsNullOrEmpty(_filterExpression))
                        _filterExpression += " AND ";
                    _filterExpression += "(";
                    string columnMasks = string.Empty;
                    foreach (var col in searchableColumns)
                    {
                        if (!string.IsNullOrEmpty(columnMasks))
                            columnMasks += " OR ";
                        // CONVERT to System.String lets LIKE run on columns that are not text, and
                        // the % on both sides matches the text anywhere in the value.
                        columnMasks += $"CONVERT({col}, 'System.String') like '%{_searchText.Replace("'", "''")}%'";
                    }
                    _filterExpression += columnMasks;
                    _filterExpression += ")";
                }
            }

            var filter = string.Empty;
            // An empty expression returns an empty string rather than a bare "WHERE ".
            if (!string.IsNullOrEmpty(_filterExpression))
                filter = "WHERE " + _filterExpression;
            return filter;
        }

        /// <summary>
        /// Sets or clears one column's filter, then rebuilds the whole expression the same way as
        /// UpdateFiltersAndSearch.
        /// </summary>
        public string SetColumnFilter(string columnName, IEnumerable<string> filterValues)
        {
            _filterExpression = string.Empty;
            // A null list removes the column's filter, and a column with no entry is simply
            // ignored. Any non-null list is stored, even an empty one.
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
                    // alter the filter.
                    _columnFilters[columnName] = filterValues.ToList();
                }
                else
                {
                    _columnFilters.Add(columnName, filterValues.ToList());
                }
            }

            foreach (var colFilter in _columnFilters)
            {
                if (!string.IsNullOrEmpty(_filterExpression))
                    _filterExpression += " AND ";
                _filterExpression += $"[{colFilter.Key}] IN ({string.Join(",", colFilter.Value.Select(x => $"'{x?.Replace("'", "''")}'"))})";
            }

            IEnumerable<string> searchableColumns = _gridColumns;

            if (_СollapsedColumnsData != null)
            {
                searchableColumns = _gridColumns.Except(_СollapsedColumnsData.Select(c => c.Item1.SortMemberPath));
            }

            if (searchableColumns.Any())
            {
                if (!string.IsNullOrWhiteSpace(_searchText))
                {
                    if (!string.IsNullOrEmpty(_filterExpression))
                        _filterExpression += " AND ";
                    _filterExpression += "(";
                    string columnMasks = string.Empty;
                    foreach (var col in searchableColumns)
                    {
                        if (!string.IsNullOrEmpty(columnMasks))
                            columnMasks += " OR ";
                        columnMasks += $"CONVERT({col}, 'System.String') like '%{_searchText.Replace("'", "''")}%'";
                    }
                    _filterExpression += columnMasks;
                    _filterExpression += ")";
                }
            }

            var filter = string.Empty;
            if (!string.IsNullOrEmpty(_filterExpression))
                filter = "WHERE " + _filterExpression;
            return filter;
        }

        /// <summary>
        /// Builds only the search clause and skips the column filters. ColumnFilters is cleared too,
        /// so a later rebuild does not restore them.
        /// </summary>
        public string RemoveAllFilters()
        {
            // Search text, grid columns and collapsed columns are kept, so the search clause is
            // rebuilt from them.
            _columnFilters.Clear();
            _filterExpression = string.Empty;

            IEnumerable<string> searchableColumns = _gridColumns;

            if (_СollapsedColumnsData != null)
            {
                searchableColumns = _gridColumns.Except(_СollapsedColumnsData.Select(c => c.Item1.SortMemberPath));
            }

            if (searchableColumns.Any())
            {
                if (!string.IsNullOrWhiteSpace(_searchText))
                {
                    if (!string.IsNullOrEmpty(_filterExpression))
                        _filterExpression += " AND ";
                    _filterExpression += "(";
                    string columnMasks = string.Empty;
                    foreach (var col in searchableColumns)
                    {
                        if (!string.IsNullOrEmpty(columnMasks))
                            columnMasks += " OR ";
                        columnMasks += $"CONVERT({col}, 'System.String') like '%{_searchText.Replace("'", "''")}%'";
                    }
                    _filterExpression += columnMasks;
                    _filterExpression += ")";
                }
            }

            var filter = string.Empty;
            if (!string.IsNullOrEmpty(_filterExpression))
                filter = "WHERE " + _filterExpression;
            return filter;
        }

        /// <summary>
        /// Stores the search text and the searchable columns, then rebuilds using the column
        /// filters already held.
        /// </summary>
        public string SetSearchText(string searchText, List<string> columns)
        {
            _filterExpression = string.Empty;
            // The caller's list is kept by reference and becomes GridColumns for the other
            // builders.
            _gridColumns = columns;
            _searchText = searchText;
            foreach (var colFilter in _columnFilters)
            {
                if (!string.IsNullOrEmpty(_filterExpression))
                    _filterExpression += " AND ";
                _filterExpression += $"[{colFilter.Key}] IN ({string.Join(",", colFilter.Value.Select(x => $"'{x?.Replace("'", "''")}'"))})";
            }

            IEnumerable<string> searchableColumns = _gridColumns;

            if (_СollapsedColumnsData != null)
            {
                // Here collapsed columns are matched by the text of each tuple's second item, not
                // by SortMemberPath as in the other builders. A column is excluded here only when
                // that text equals its name in columns.
                searchableColumns = _gridColumns.Except(_СollapsedColumnsData.Select(c => c.Item2.ToString()));
            }

            if (searchableColumns.Any())
            {
                if (!string.IsNullOrWhiteSpace(_searchText))
                {
                    if (!string.IsNullOrEmpty(_filterExpression))
                        _filterExpression += " AND ";
                    _filterExpression += "(";
                    string columnMasks = string.Empty;
                    foreach (var col in searchableColumns)
                    {
                        if (!string.IsNullOrEmpty(columnMasks))
                            columnMasks += " OR ";
                        columnMasks += $"CONVERT({col}, 'System.String') like '%{_searchText.Replace("'", "''")}%'";
                    }
                    _filterExpression += columnMasks;
                    _filterExpression += ")";
                }
            }

            var filter = string.Empty;
            if (!string.IsNullOrEmpty(_filterExpression))
                filter = "WHERE " + _filterExpression;
            return filter;
        }
    }
}
