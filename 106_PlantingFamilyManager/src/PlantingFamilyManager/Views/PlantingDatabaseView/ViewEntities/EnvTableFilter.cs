using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.ViewEntities
{
    /// <summary>
    /// Класс отвечает за формирование выражения фильтрации таблицы на основе выбранных 
    /// параметров фильтрации и значений из текстового поля поиска.
    /// </summary>
    public class EnvTableFilter
    {
        // Основные поля класса
        private string _filterExpression;                                              // Результирующее выражение фильтра
        private Dictionary<string, List<string>> _columnFilters;                       // Фильтры по колонкам
        private string _searchText;                                                     // Значение в строке поиска
        private List<string> _gridColumns;                                             // Список заголовков колонок
        private List<(DataGridColumn column, object Content)> _collapsedColumnsData;   // Список сокрытых колонок и их содержимое

        /// <summary>
        /// Конструктор, инициализирующий поля класса значениями по умолчанию.
        /// </summary>
        public EnvTableFilter()
        {
            _filterExpression = string.Empty;
            _gridColumns = new List<string>();
            _columnFilters = new Dictionary<string, List<string>>();
            _searchText = string.Empty;
        }

        /// <summary>
        /// Возвращает сформированное выражение фильтра.
        /// </summary>
        public string FilterExpression => _filterExpression;

        /// <summary>
        /// Словарь с фильтрами по колонкам.
        /// </summary>
        public Dictionary<string, List<string>> ColumnFilters
        {
            get => _columnFilters;
            set => _columnFilters = value;
        }

        /// <summary>
        /// Значение в строке поиска.
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set => _searchText = value;
        }

        /// <summary>
        /// Список заголовков колонок.
        /// </summary>
        public List<string> GridColumns
        {
            get => _gridColumns;
            set => _gridColumns = value;
        }

        /// <summary>
        /// Список скрытых колонок с данными.
        /// </summary>
        public List<(DataGridColumn column, object Content)> СollapsedColumnsData
        {
            get => _collapsedColumnsData;
            set => _collapsedColumnsData = value;
        }

        /// <summary>
        /// Обновляет выражение фильтра на основе текущих настроек фильтров и поиска.
        /// </summary>
        /// <returns>Обновленное выражение фильтра.</returns>
        public string UpdateFiltersAndSearch()
        {
            _filterExpression = string.Empty;

            // Фильтрация по каждой выбранной колонке и её конкретному значению.
            foreach (var pair in _columnFilters)
            {
                if (!string.IsNullOrEmpty(_filterExpression))
                {
                    _filterExpression += "];[";
                }
                // Each column filter becomes one bracketed segment, e.g. Key "Type" with values
                // ["A","B"] gives like "*Type={A;B}; segments after the first are joined by "];[",
                // and the leading "[" is added only at the end.
                _filterExpression += "like \"*" + $"{pair.Key}={{{string.Join(";", pair.Value.Select(v => $"{v}"))}}}";
            }

            // With no collapsed-column list every header is searched; otherwise headers whose
            // hidden column Content equals them are excluded, and non-string Content becomes null
            // and excludes nothing.
            IEnumerable<string> columns = _gridColumns;

            if (_collapsedColumnsData != null)
            {
                // Получение имен только тех колонок, которые видны пользователю.
                columns = _gridColumns.Except(_collapsedColumnsData.Select(x => x.Content as string));
            }

            // An empty column list or a blank search text adds no search segment, so the result
            // then holds only the column filters.
            if (columns.Any())
            {
                // Поиск текста по каждой видимой колонке.
                if (!string.IsNullOrWhiteSpace(_searchText))
                {
                    if (!string.IsNullOrEmpty(_filterExpression))
                    {
                        _filterExpression += "];[";
                    }
                    _filterExpression += "like \"*";
                    string _likecolumns = string.Empty;
                    foreach (string _columnName in columns)
                    {
                        if (!string.IsNullOrEmpty(_likecolumns))
                        {
                            // Per-column conditions are joined by "@&@&", e.g. columns
                            // "Name","Type" with text "oak" give exist("Name" like
                            // '*oak*'@&@&exist("Type" like '*oak*'.
                            _likecolumns += "@&@&";
                        }
                        // The search text is inserted verbatim, so quotes or asterisks in it
                        // become part of the expression.
                        _likecolumns += $"exist(\"{_columnName}" + $"\" like '*{_searchText}*'";
                    }
                    _filterExpression += _likecolumns;
                    // Only the search segment ends with a closing "]"; column-filter segments get
                    // their closing bracket only from the following "];[" separator.
                    _filterExpression += "\"]";
                }
            }
            string expression = string.Empty;
            // An empty expression means no filtering at all, so the caller gets an empty string
            // rather than a lone "[".
            if (!string.IsNullOrEmpty(_filterExpression))
            {
                expression = "[" + _filterExpression;
            }
            return expression;
        }

        /// <summary>
        /// Настраивает фильтр для указанной колонки.
        /// </summary>
        /// <param name="columnName">Имя колонки для фильтрации.</param>
        /// <param name="filterValues">Список значений для фильтрации.</param>
        /// <returns></returns>
        public string SetColumnFilter(string columnName, IEnumerable<string> filterValues)
        {
            // The expression is rebuilt from scratch on every call, so it always reflects the
            // whole current filter dictionary plus the search text.
            _filterExpression = string.Empty;

            // Если ничего не выбрано, то фильтр для данной колонки удаляется
            if (filterValues == null)
            {
                if (_columnFilters.ContainsKey(columnName))
                {
                    _columnFilters.Remove(columnName);
                }
            }
            // Иначе он добавляется для данной колонки
            else
            {
                if (_columnFilters.ContainsKey(columnName))
                {
                    // The values are copied into a new list, so later changes to the caller's
                    // sequence do not alter the stored filter.
                    _columnFilters[columnName] = filterValues.ToList();
                }
                else
                {
                    _columnFilters.Add(columnName, filterValues.ToList());
                }
            }

            // Фильтрация по каждой выбранной колонке и её конкретному значению.
            foreach (var pair in _columnFilters)
            {
                if (!string.IsNullOrEmpty(_filterExpression))
                {
                    _filterExpression += "];[";
                }
                _filterExpression += "like \"*" + $"{pair.Key}={{{string.Join(";", pair.Value.Select(v => $"{v}"))}}}";
            }

            IEnumerable<string> columns = _gridColumns;

            if (_collapsedColumnsData != null)
            {
                // Получение имен только тех колонок, которые видны пользователю.
                columns = _gridColumns.Except(_collapsedColumnsData.Select(x => x.Content as string));
            }

            if (columns.Any())
            {
                // Поиск текста по каждой видимой колонке.
                if (!string.IsNullOrWhiteSpace(_searchText))
                {
                    if (!string.IsNullOrEmpty(_filterExpression))
                    {
                        _filterExpression += "];[";
                    }
                    _filterExpression += "like \"*";
                    string _likecolumns = string.Empty;
                    foreach (string _columnName in columns)
                    {
                        if (!string.IsNullOrEmpty(_likecolumns))
                        {
                            _likecolumns += "@&@&";
                        }
                        _likecolumns += $"exist(\"{_columnName}" + $"\" like '*{_searchText}*'";
                    }
                    _filterExpression += _likecolumns;
                    _filterExpression += "\"]";
                }
            }
            string expression = string.Empty;
            if (!string.IsNullOrEmpty(_filterExpression))
            {
                expression = "[" + _filterExpression;
            }
            return expression;
        }

        /// <summary>
        /// Удаляет все фильтры для колонок.
        /// </summary>
        /// <returns>Выражение фильтра только по строке поиска.</returns>
        public string RemoveAllFilters()
        {
            // Column filters are dropped from the expression and from _columnFilters, so a
            // later SetColumnFilter or SetSearchText does not bring them back.
            _columnFilters.Clear();
            _filterExpression = string.Empty;
            IEnumerable<string> columns = _gridColumns;
            if (_collapsedColumnsData != null)
            {
                // Получение названий только тех колонок, которые видны пользователю.
                columns = _gridColumns.Except(_collapsedColumnsData.Select(x => x.Content as string));
            }
            if (columns.Any())
            {
                // Поиск текста по каждой видимой колонке.
                if (!string.IsNullOrWhiteSpace(_searchText))
                {
                    if (!string.IsNullOrEmpty(_filterExpression))
                    {
                        _filterExpression += "];[";
                    }
                    _filterExpression += "like \"*";
                    string _likecolumns = string.Empty;
                    foreach (string _columnName in columns)
                    {
                        if (!string.IsNullOrEmpty(_likecolumns))
                        {
                            _likecolumns += "@&@&";
                        }
                        _likecolumns += $"exist(\"{_columnName}" + $"\" like '*{_searchText}*'";
                    }
                    _filterExpression += _likecolumns;
                    _filterExpression += "\"]";
                }
            }
            string expression = string.Empty;
            if (!string.IsNullOrEmpty(_filterExpression))
            {
                expression = "[" + _filterExpression;
            }
            return expression;
        }

        /// <summary>
        /// Устанавливает текст поиска для фильтрации.
        /// </summary>
        /// <param name="searchText">Текст для поиска.</param>
        /// <param name="columns">Список колонок для фильтрации.</param>
        /// <returns></returns>
        public string SetSearchText(string searchText, List<string> columns)
        {
            _filterExpression = string.Empty;
            // The given list replaces the stored headers by reference, so a null list would make
            // the later Any() call throw.
            _gridColumns = columns;
            _searchText = searchText;

            // Фильтрация по каждой выбранной колонке и её конкретному значению.
            foreach (var pair in _columnFilters)
            {
                if (!string.IsNullOrEmpty(_filterExpression))
                {
                    _filterExpression += "];[";
                }
                _filterExpression += "like \"*" + $"{pair.Key}={{{string.Join(";", pair.Value.Select(v => $"{v}"))}}}";
            }

            // Collapsed columns are subtracted from the list passed in just above, so the search
            // covers the visible subset of it.
            IEnumerable<string> activeColumns = _gridColumns;
            if (_collapsedColumnsData != null)
            {
                // Получение имен только тех колонок, которые видны пользователю.
                activeColumns = _gridColumns.Except(_collapsedColumnsData.Select(x => x.Content as string));
            }

            if (activeColumns.Any())
            {
                // Поиск текста по каждой видимой колонке.
                if (!string.IsNullOrWhiteSpace(_searchText))
                {
                    if (!string.IsNullOrEmpty(_filterExpression))
                    {
                        _filterExpression += "];[";
                    }
                    _filterExpression += "like \"*";
                    string _likecolumns = string.Empty;
                    foreach (string _columnName in activeColumns)
                    {
                        if (!string.IsNullOrEmpty(_likecolumns))
                        {
                            _likecolumns += "@&@&";
                        }
                        _likecolumns += $"exist(\"{_columnName}" + $"\" like '*{_searchText}*'";
                    }
                    _filterExpression += _likecolumns;
                    _filterExpression += "\"]";
                }
            }
            string expression = string.Empty;
            if (!string.IsNullOrEmpty(_filterExpression))
            {
                expression = "[" + _filterExpression;
            }
            return expression;
        }
    }
}
