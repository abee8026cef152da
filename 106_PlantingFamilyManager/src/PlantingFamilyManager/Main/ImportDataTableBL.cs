/*
 * Reads a spreadsheet, delimited-text or XML file into a DataTable whose first two columns are a
 * bool set to false and an int set to 0, followed by string data columns named with letters.
 * GetTableDataFromTheFile picks a reader from the lowercased extension and returns null for any
 * extension it does not match. Each reader works on the path returned by
 * FileSystemBL.CopyExcelFileToTemp, not on the source path. The spreadsheet and text readers
 * return a table instead of throwing when something fails, while the XML reader rethrows to the
 * caller. The text and XML readers name their data columns with GetExcelColumnName from a 1-based
 * column index.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Cell = DocumentFormat.OpenXml.Spreadsheet.Cell;
using Row = DocumentFormat.OpenXml.Spreadsheet.Row;

namespace PlantingFamilyManager.Main;

public static class ImportDataTableBL
{
    /// <summary>
    ///     Get datatable from xml or csv file
    /// </summary>
    /// <param name="srcFilePath"></param>
    /// <returns></returns>
    public static DataTable GetTableDataFromTheFile(string srcFilePath)
    {
        var dataTable = new DataTable();

        // Path.GetExtension keeps the leading dot, and ToLower makes the comparisons below
        // case-insensitive.
        var extension = Path.GetExtension(srcFilePath)?.ToLower();

        // Three different extensions all go to the Open XML reader.
        if (extension == StringLookup.ke(726363574) || extension == StringLookup.ke(726363563) ||
            extension == StringLookup.ke(726363551))
        {
            dataTable = GetDataTableFromXlsx(srcFilePath);
        }
        else if (extension == StringLookup.ke(726363539))
        {
            dataTable = GetDataFromCsvFiles(srcFilePath);
        }
        else if (extension == StringLookup.ke(726363528))
        {
            dataTable = GetTableDataFromXml(srcFilePath);
        }
        else
        {
            // не тот вариант загрузки илил формат не поддерживается
            dataTable = null;
        }

        // Callers have to handle null here, which is distinct from an empty table from a reader.
        return dataTable;
    }

    /// <summary>
    ///     Get datatable from spreadsheet file
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    private static DataTable GetDataTableFromXlsx(string filePath)
    {
        var dataTable = new DataTable();

        try
        {
            // If no file exists at the returned path, the method returns a table with no columns.
            var tempFile = FileSystemBL.CopyExcelFileToTemp(filePath);

            if (File.Exists(tempFile))
            {
                // The false argument opens the package read-only.
                using (var document = SpreadsheetDocument.Open(tempFile, false))
                {
                    var workbookPart = document.WorkbookPart;
                    var sheets = workbookPart.Workbook.Descendants<Sheet>();

                    // Only the first sheet that has at least one row is imported, because of the
                    // break after it, so the two fixed columns are added once.
                    for (var i = 0; i < sheets.Count(); i++)
                    {
                        var sheet = sheets.ElementAt(i);
                        var worksheetPart = (WorksheetPart)workbookPart.GetPartById(sheet.Id);
                        var worksheet = worksheetPart.Worksheet;
                        var rows = worksheet.GetFirstChild<SheetData>().Elements<Row>();

                        if (rows != null && rows.Count() > 0)
                        {
                            // add 2 first columns - check and number
                            dataTable.Columns.Add(StringLookup.ke(726363645), typeof(bool));
                            dataTable.Columns.Add(StringLookup.ke(726363632), typeof(int));

                            foreach (var row in rows)
                            {
                                var newRow = dataTable.NewRow();
                                //заполнение 1 и 2 стобцов как в эксель
                                newRow[0] = false;
                                newRow[1] = 0;

                                // Cells are placed by the letters of their reference, not by
                                // position, so a cell absent from the row XML leaves DBNull in
                                // that column. Columns are added in the order their letters are
                                // first met: if row 1 has only C and row 2 has only A, the column
                                // order is C then A.
                                foreach (var cell in row.Elements<Cell>())
                                {
                                    string columnName = GetColumnNameFromReference(cell.CellReference);

                                    if (!dataTable.Columns.Cast<System.Data.DataColumn>().Where(a => a.ColumnName == columnName)
                                            .Any())
                                    {
                                        // Columns.Add with only a name creates a string column, so
                                        // every data value is stored as text.
                                        dataTable.Columns.Add(columnName);
                                    }

                                    newRow[columnName] = GetCellValue(workbookPart, cell);
                                }

                                dataTable.Rows.Add(newRow);
                            }

                            break;
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            dataTable = new DataTable();
        }

        // Any failure during reading is swallowed. The caller then gets an empty table, never a
        // partial one.
        return dataTable;
    }

    /// <summary>
    /// Collects the leading letters and stops at the first non-letter, so a reference that starts
    /// with a digit yields an empty string.
    /// </summary>
    private static string GetColumnNameFromReference(string cellReference)
    {
        var columnName = string.Empty;
        // Преобразуем "A1" -> "A", "BC12" -> "BC"
        foreach (var c in cellReference)
        {
            if (char.IsLetter(c))
                columnName += c;
            else
                break;
        }

        return columnName;
    }

    /// <summary>
    /// Shared-string cells are looked up in the workbook's string table; other cells take their
    /// stored text and, if it parses as a number, are reformatted according to the number format of
    /// the cell's style. Text that does not parse as a number is returned unchanged.
    /// </summary>
    private static string GetCellValue(WorkbookPart workbookPart, Cell cell)
    {
        string value = string.Empty;

        // Any data type other than shared string, including a missing one, goes through the
        // numeric path below.
        bool isString = cell.DataType != null && cell.DataType == CellValues.SharedString;
        if (isString)
        {
            var shareStringTable = workbookPart.SharedStringTablePart;
            // The cell text is a zero-based index into the shared string table; text "3" reads the
            // fourth item.
            value = shareStringTable.SharedStringTable.ChildElements[int.Parse(cell.InnerText)].InnerText;
        }
        else
        {
            value = cell.InnerText;

            if (cell.CellValue != null)
            {
                // CellValue holds only the stored value, while InnerText of a formula cell also
                // includes the formula text, so CellValue wins when present.
                value = cell.CellValue.Text;
            }

            // Stored numbers in the file use the invariant format, hence parsing with
            // InvariantCulture.
            bool isReadDigital =
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number);

            if (isReadDigital)
            {
                uint numberFormatId = 0;

                if (cell.StyleIndex != null)
                {
                    var stylesheet = workbookPart.WorkbookStylesPart.Stylesheet;
                    // StyleIndex is a position in the stylesheet's CellFormats list.
                    var cellFormat = (CellFormat)stylesheet.CellFormats.ElementAt((int)cell.StyleIndex.Value);
                    // A format with no NumberFormatId is treated as 0, the same as the general
                    // format.
                    numberFormatId = cellFormat.NumberFormatId?.Value ?? 0;

                    // Built-in format 1 is integer display, so the value is rounded half away from
                    // zero, as the spreadsheet shows it. For example, 2.5 becomes "3".
                    if (numberFormatId == 1)
                    {
                        value = Math.Round(number, MidpointRounding.AwayFromZero)
                            .ToString(CultureInfo.InvariantCulture);
                    }
                    else if (numberFormatId == 2)
                    {
                        value = number.ToString(StringLookup.ke(726363618), CultureInfo.InvariantCulture);
                    }
                    else if (numberFormatId == 49 || numberFormatId == 0)
                    {
                        value = number.ToString(StringLookup.ke(726363609), CultureInfo.InvariantCulture);
                    }
                    else if (numberFormatId >= 164 && stylesheet.NumberingFormats != null)
                    {
                        var numberingFormat = stylesheet.NumberingFormats.Elements<NumberingFormat>()
                            .FirstOrDefault(o => o.NumberFormatId.Value == numberFormatId);

                        if (numberingFormat != null)
                        {
                            var formatCode = numberingFormat.FormatCode?.Value;

                            // Commas become dots before counting, so a code such as "0,00" is
                            // treated like "0.00".
                            formatCode = formatCode.Replace(',', '.');

                            if (!string.IsNullOrEmpty(formatCode) && Regex.IsMatch(formatCode, StringLookup.ke(726363599)))
                            {
                                // The count is the length of the text after the first dot: "0.000"
                                // gives 3, a code without a dot gives 0.
                                int countDecimalPlaces = formatCode.Contains(StringLookup.ke(726362686))
                                    ? formatCode.Split('.')[1].Length
                                    : 0;

                                // If the custom format is not found or the pattern does not match,
                                // the value stays as the raw stored text.
                                value = number.ToString(String.Format(StringLookup.ke(726362678), countDecimalPlaces),
                                    CultureInfo.InvariantCulture);
                            }
                        }
                    }
                    else
                    {
                        value = number.ToString(StringLookup.ke(726363609), CultureInfo.InvariantCulture);
                    }
                }
                else
                {
                    value = number.ToString(StringLookup.ke(726363609), CultureInfo.InvariantCulture);
                }
            }
        }

        return value;
    }

    #region[Private methods]

    #region[Csv]

    /// <summary>
    ///     Get datatable from csv
    /// </summary>
    /// <param name="strFilePath"></param>
    /// <returns></returns>
    public static DataTable GetDataFromCsvFiles(string strFilePath)
    {
        // Reads every line, picks the delimiter from the first lines, then splits fields with a
        // small state machine that handles quoted fields, doubled quotes and line breaks inside
        // quotes.
        var tbl = new DataTable();

        try
        {
            var tempFile = FileSystemBL.CopyExcelFileToTemp(strFilePath);

            if (!File.Exists(tempFile))
            {
                return tbl; // Если файла нет, возвращаем пустую таблицу
            }

            var lines = File.ReadAllLines(tempFile);

            if (lines.Length == 0)
            {
                return tbl; // Если файл пуст, возвращаем пустую таблицу
            }

            // At most the first five lines are joined to choose the delimiter.
            char del = ParseCsvDelimiter(string.Join(StringLookup.ke(726362667), lines.Take(5)));
            var allRecords = new List<List<string>>();
            var curString = new StringBuilder();
            List<string> record = new List<string>();
            // inQuotes carries over between lines, so a quoted field that spans lines keeps
            // collecting text.
            var inQuotes = false;

            foreach (var line in lines)
            {
                if (inQuotes)
                {
                    // The line break removed by ReadAllLines is put back as Environment.NewLine
                    // inside the quoted field.
                    curString.Append(System.Environment.NewLine); // Учитываем переносы внутри кавычек
                }

                for (int i = 0; i < line.Length; i++)
                {
                    var c = line[i];

                    if (inQuotes)
                    {
                        // Inside quotes, a doubled quote adds one literal quote and skips the
                        // second one.
                        if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                        {
                            // Экранированный кавычка ( "" → " )
                            curString.Append('"');
                            i++; // Пропускаем второй символ кавычки
                        }
                        else if (c == '"')
                        {
                            // Characters after the closing quote and before the next delimiter are
                            // appended as plain text.
                            inQuotes = false; // Закрывающая кавычка
                        }
                        else
                        {
                            curString.Append(c);
                        }
                    }
                    else
                    {
                        if (c == del)
                        {
                            record.Add(curString.ToString());
                            curString.Clear();
                        }
                        else if (c == '"' && curString.ToString().Trim().Length == 0)
                        {
                            inQuotes = true; // Начинаем кавычки
                        }
                        else
                        {
                            curString.Append(c);
                        }
                    }
                }

                // A record ends only at a line end outside quotes; while a quote is open the next
                // line continues the same record.
                if (!inQuotes)
                {
                    record.Add(curString.ToString());
                    curString.Clear();
                    allRecords.Add(new List<string>(record));
                    record.Clear();
                }
            }

            // Если после последней строки осталось значение в curString, добавляем
            if (inQuotes)
            {
                // An unclosed quote at the end of the file keeps its collected text as the last
                // field of the last record.
                record.Add(curString.ToString());
                allRecords.Add(new List<string>(record));
            }

            if (allRecords.Count == 0)
            {
                return tbl;
            }

            int maxColumns = 0;

            // выяснение максимального количества колонок в csv файле
            foreach (var re in allRecords)
            {
                if (re.Count > maxColumns)
                {
                    maxColumns = re.Count;
                }
            }

            // заполнение обязательных полей
            tbl.Columns.Add(StringLookup.ke(726363645), typeof(bool)); //check column        
            tbl.Columns.Add(StringLookup.ke(726363632), typeof(int)); //#number column 

            // For example, records with 2 and 4 fields give four data columns, named by
            // GetExcelColumnName(1) to GetExcelColumnName(4); the shorter record leaves its last
            // two cells DBNull.
            for (int i = 0; i < maxColumns; i++)
            {
                tbl.Columns.Add(GetExcelColumnName(i + 1)); //создание кол-ва столбцов равному максиму колонок 
            }

            foreach (var re in allRecords)
            {
                var newRow = tbl.NewRow();
                newRow[0] = false;
                newRow[1] = 0;

                for (int i = 0; i < re.Count; i++)
                {
                    if (i < maxColumns)
                    {
                        newRow[i + 2] = re[i];
                    }
                }

                tbl.Rows.Add(newRow);
            }
        }
        catch (Exception exception)
        {
        }
        // After an exception, this returns whatever tbl holds at that point.
        return tbl;
    }

    /// <summary>
    /// Semicolon or comma wins only with a strictly higher count than both other characters; any
    /// tie, or text with none of them, gives tab. For example, 3 commas and 3 semicolons give tab.
    /// </summary>
    private static char ParseCsvDelimiter(string line)
    {
        int commaCount = line.Count(c => c == ',');
        int semicolonCount = line.Count(c => c == ';');
        int tabCount = line.Count(c => c == '\t');

        if (semicolonCount > commaCount && semicolonCount > tabCount)
            return ';';
        else if (commaCount > semicolonCount && commaCount > tabCount)
            return ',';
        else
            return '\t';
    }

    /// <summary>
    ///     Get column name in csv file like in excel file
    /// </summary>
    /// <param name="columnNumber">correct values begin with 1</param>
    /// <returns></returns>
    private static string GetExcelColumnName(int columnNumber)
    {
        // Builds a letter name in bijective base 26, indexing a 26-character string for each
        // digit; a value of 0 or less gives an empty string.
        const int alphabetLength = 26;
        var columnName = string.Empty;

        while (columnNumber > 0)
        {
            // Subtracting 1 before both the modulo and the division means there is no zero digit.
            // For 28: modulo 1 and next value 1, then modulo 0 and next value 0, so the name is
            // character 0 followed by character 1. For 26: modulo 25 and next value 0, so it is
            // the single last character.
            int modulo = (columnNumber - 1) % alphabetLength;
            columnName = StringLookup.ke(726362659)[modulo].ToString() + columnName;
            columnNumber = (columnNumber - 1) / alphabetLength;
        }

        return columnName;
    }
    #endregion

    #region[Xml]

    /// <summary>
    ///     Get datatable from xml
    /// </summary>
    /// <param name="srcFilePath"></param>
    /// <returns></returns>
    private static DataTable GetTableDataFromXml(string srcFilePath)
    {
        // Loads the file into a DataSet with an inferred schema and copies only its first table,
        // by column position, into the letter-named columns.
        DataTable outputTable = new DataTable();

        try
        {
            // There is no File.Exists check here, so a missing file makes ReadXml throw.
            var tempFile = FileSystemBL.CopyExcelFileToTemp(srcFilePath);

            // Create a DataSet for Reading XML file...
            DataSet dataSetDevices = new DataSet();
            // Read/load the XML file into dataset...
            dataSetDevices.ReadXml(tempFile, XmlReadMode.Auto);
            // copy the data from the DataSet...
            DataTable sheet = dataSetDevices.Tables[0];

            outputTable.Columns.Add(StringLookup.ke(726363645), typeof(bool)); //check column
            outputTable.Columns.Add(StringLookup.ke(726363632), typeof(int)); //#number column 

            for (int i = 0; i < sheet.Columns.Count; i++)
            {
                string columnName = GetExcelColumnName(i + 1);
                outputTable.Columns.Add(columnName);
            }

            for (int i = 0; i < sheet.Rows.Count; i++)
            {
                DataRow row = outputTable.NewRow();
                row[0] = false;
                row[1] = 0;

                for (int j = 0; j < sheet.Columns.Count; j++)
                {
                    row[j + 2] = sheet.Rows[i][j];
                }

                outputTable.Rows.Add(row);
            }
        }
        catch (Exception exception)
        {
            // Unlike the other readers, exceptions are rethrown, so an XML failure reaches the
            // caller of GetTableDataFromTheFile.
            throw;
        }

        return outputTable;
    }

    #endregion

    #endregion
}
