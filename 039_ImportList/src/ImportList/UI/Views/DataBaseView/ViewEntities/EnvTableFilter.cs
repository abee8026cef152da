/*
 * Builds the WHERE clause text for filtering a data table from two sources: per-column value lists
 * combined with AND, and one search text matched with LIKE against the visible grid columns and
 * OR-ed together. Each public method first updates part of that state, then rebuilds
 * filterExpression from scratch with the same steps. It returns the result prefixed by " WHERE ",
 * or an empty string when nothing applies. Collapsed columns, identified by their header text, are
 * left out of the search. For example, a filter Type={A} with search "ab" over Name and Code gives
 * " WHERE ([Type] IN ('A')) AND ([Name] like '%ab%' OR [Code] like '%ab%')".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace ImportList.UI.Views.DataBaseView.ViewEntities;

public class EnvTableFilter
{
    /// <summary>
    /// Last built condition without the WHERE keyword; every public method resets it before
    /// rebuilding.
    /// </summary>
    private string filterExpression;
    /// <summary>
    /// Maps a column name to the list of allowed values; each entry becomes one IN clause.
    /// </summary>
    private Dictionary<string, List<string>> columnFilters;
    private string searchExpression;
    private List<string> columns;
    /// <summary>
    /// Columns whose header text appears here are dropped from the search; null means no column is
    /// excluded.
    /// </summary>
    private List<(DataGridColumn column, object sortDirection)>? collapsedColumnsData;
    public EnvTableFilter()
    {
        filterExpression = string.Empty;
        columns = new List<string>();
        columnFilters = new Dictionary<string, List<string>>();
        searchExpression = string.Empty;
    }
    public string FilterExpression => filterExpression;
    public Dictionary<string, List<string>> ColumnFilters { get => columnFilters; set => columnFilters = value; }
    /// <summary>
    /// Setting SearchText does not rebuild the condition; the new text takes effect on the next
    /// call to one of the building methods.
    /// </summary>
    public string SearchText { get => searchExpression; set => searchExpression = value; }
    public List<string> GridColumns { get => columns; set => columns = value; }
    public List<(DataGridColumn column, object sortDirection)>? СollapsedColumnsData { get => collapsedColumnsData; set => collapsedColumnsData = value; }

    public string UpdateFiltersAndSearch()
    {
        filterExpression = string.Empty;

        foreach (var filter in columnFilters)
        {
            // AND is added only between clauses, so a single filter yields no leading operator.
            if (!string.IsNullOrEmpty(filterExpression))
            {
                filterExpression += " AND ";
            }

            // Single quotes inside values are doubled so a value like O'Brien becomes 'O''Brien';
            // the column name itself is inserted in square brackets.
            filterExpression += "([" + filter.Key + "] IN (" + string.Join(", ", filter.Value.Select(v => $"'{v?.Replace("'", "''")}'")) + "))";
        }

        IEnumerable<string> cols = columns;

        if(collapsedColumnsData != null)
        {
            // Except compares header text with column names and also drops duplicate names.
            cols = columns.Except(collapsedColumnsData.Select(v => v.column.Header.ToString()));
        }

        // When the list is empty or every column is collapsed, the search text is ignored
        // entirely.
        if (cols.Any())
        {
            // Null, empty or whitespace-only search text adds no clause.
            if (!string.IsNullOrWhiteSpace(searchExpression))
            {
                if (!string.IsNullOrEmpty(filterExpression))
                {
                    filterExpression += " AND ";
                }

                filterExpression += "(";

                string colExpr = string.Empty;
                foreach (var col in cols)
                {
                    if (!string.IsNullOrEmpty(colExpr))
                    {
                        colExpr += " OR ";
                    }

                    // Quotes in the search text are doubled like filter values, and each column
                    // gets a contains-style match such as [Name] like '%ab%'.
                    colExpr += $"[{col}] like '%{searchExpression.Replace("'", "''")}%'";
                }

                filterExpression += colExpr;

                filterExpression += ")";
            }
        }

        // The WHERE keyword and its leading space are added only when some condition was built.
        return !string.IsNullOrEmpty(filterExpression) ? " WHERE " + filterExpression : string.Empty;
    }

    /// <summary>
    /// Passing null removes the column's filter; any other sequence, even an empty one, replaces it
    /// before the whole condition is rebuilt.
    /// </summary>
    public string SetColumnFilter(string columnName, IEnumerable<string> filterValues)
    {
        filterExpression = string.Empty;

        if (filterValues == null)
        {
            if (columnFilters.ContainsKey(columnName))
            {
                columnFilters.Remove(columnName);
            }
        }
        else
        {
            if (columnFilters.ContainsKey(columnName))
            {
                // ToList stores a separate list, so later changes to the caller's sequence do not
                // alter the filter.
                columnFilters[columnName] = filterValues.ToList();
            }
            else
            {
                columnFilters.Add(columnName, filterValues.ToList());
            }
        }

        foreach (var filter in columnFilters)
        {
            if (!string.IsNullOrEmpty(filterExpression))
            {
                filterExpression += " AND ";
            }

            // Same clause format as in UpdateFiltersAndSearch; a null value is written as an empty
            // quoted string ''.
            filterExpression += "([" + filter.Key + "] IN (" + string.Join(", ", filter.Value.Select(v => $"'{v?.Replace("'", "''")}'")) + "))";
        }

        IEnumerable<string> cols = columns;

        if (collapsedColumnsData != null)
        {
            cols = columns.Except(collapsedColumnsData.Select(v => v.column.Header.ToString()));
        }

        if (cols.Any())
        {
            if (!string.IsNullOrWhiteSpace(searchExpression))
            {
                if (!string.IsNullOrEmpty(filterExpression))
                {
                    filterExpression += " AND ";
                }

                filterExpression += "(";

                string colExpr = string.Empty;
                foreach (var col in cols)
                {
                    if (!string.IsNullOrEmpty(colExpr))
                    {
                        colExpr += " OR ";
                    }

                    colExpr += $"[{col}] like '%{searchExpression.Replace("'", "''")}%'";
                }

                filterExpression += colExpr;

                filterExpression += ")";
            }
        }

        return !string.IsNullOrEmpty(filterExpression) ? " WHERE " + filterExpression : string.Empty;
    }

    /// <summary>
    /// Builds the filter string without the column filters
    /// </summary>
    /// <returns>Filter string</returns>
    public string RemoveAllFilters()
    {
        // Stored column filters are kept, so the next call to another method includes them again.
        filterExpression = string.Empty;

        IEnumerable<string> cols = columns;

        if (collapsedColumnsData != null)
        {
            cols = columns.Except(collapsedColumnsData.Select(v => v.column.Header.ToString()));
        }

        if (cols.Any())
        {
            if (!string.IsNullOrWhiteSpace(searchExpression))
            {
                if (!string.IsNullOrEmpty(filterExpression))
                {
                    filterExpression += " AND ";
                }

                filterExpression += "(";

                string colExpr = string.Empty;

                foreach (var col in cols)
                {
                    if (!string.IsNullOrEmpty(colExpr))
                    {
                        colExpr += " OR ";
                    }

                    colExpr += $"[{col}] like '%{searchExpression.Replace("'", "''")}%'";
                }

                filterExpression += colExpr;

                filterExpression += ")";
            }
        }

        return !string.IsNullOrEmpty(filterExpression) ? " WHERE " + filterExpression : string.Empty;
    }

    public string SetSearchText(string searchText, List<string> columns)
    {
        filterExpression = string.Empty;
        // The caller's list object is kept by reference, so later changes to it also change which
        // columns a rebuild searches.
        this.columns = columns;
        this.searchExpression = searchText;

        foreach (var filter in columnFilters)
        {
            if (!string.IsNullOrEmpty(filterExpression))
            {
                filterExpression += " AND ";
            }

            filterExpression += "([" + filter.Key + "] IN (" + string.Join(", ", filter.Value.Select(v => $"'{v?.Replace("'", "''")}'")) + "))";
        }

        IEnumerable<string> cols = columns;

        if (collapsedColumnsData != null)
        {
            cols = columns.Except(collapsedColumnsData.Select(v => v.column.Header.ToString()));
        }

        if (cols.Any())
        {
            if (!string.IsNullOrWhiteSpace(searchExpression))
            {
                if (!string.IsNullOrEmpty(filterExpression))
                {
                    filterExpression += " AND ";
                }

                filterExpression += "(";

                string colExpr = string.Empty;
                foreach (var col in cols)
                {
                    if (!string.IsNullOrEmpty(colExpr))
                    {
                        colExpr += " OR ";
                    }

                    colExpr += $"[{col}] like '%{searchExpression.Replace("'", "''")}%'";
                }

                filterExpression += colExpr;

                filterExpression += ")";
            }
        }

        return !string.IsNullOrEmpty(filterExpression) ? " WHERE " + filterExpression : string.Empty;
    }
}
