/*
 * Turns an Excel workbook, a CSV file or an XML file into a DataTable for import.
 * GetTableDataFromTheFile picks the reader by extension, and each reader works on the path
 * returned by FileSystemBL.CopyExcelFileToTemp rather than the source path. Every reader builds
 * the same layout: a bool "Use" column set to false, an int "ID" column set to 0, then string data
 * columns named with spreadsheet letters (A, B, ... Z, AA). The first file row is stored as an
 * ordinary data row, not as headers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using PlantingFamilyManager.Handlers;

namespace PlantingFamilyManager.Main;

public static class ImportDataTableBL
{
    /// <summary>
    /// The file type is chosen from the extension, ignoring case. Unknown extensions return null,
    /// while a failed read returns an empty table (a failed XML read throws), so callers must
    /// handle both.
    /// </summary>
    public static DataTable GetTableDataFromTheFile(string srcFilePath)
    {
        var extension = Path.GetExtension(srcFilePath).ToLower();
        var dataTable = extension switch
        {
            ".xlsx" or ".xlsm" or ".xltx" => GetDataFromExcelFile(srcFilePath),
            ".csv" => GetDataFromCsvFiles(srcFilePath),
            ".xml" => GetDataFromXmlFiles(srcFilePath),
            _ => null
        };

        return dataTable;
    }

    private static DataTable GetDataFromExcelFile(string srcFilePath)
    {
        var dataTable = new DataTable();
        try
        {
            var copyFilePath = FileSystemBL.CopyExcelFileToTemp(srcFilePath);
            if (File.Exists(copyFilePath))
            {
                // The temporary copy is opened read-only. If the copy does not exist or any read
                // fails, the table comes back empty, because the exception is
                // swallowed.
                using var spreadsheet = SpreadsheetDocument.Open(copyFilePath, false);
                var workbookPart = spreadsheet.WorkbookPart;
                var sheets = workbookPart.Workbook.Descendants<Sheet>();
                // Only the first sheet with at least one row is read; the break after its rows
                // stops the loop, so later sheets are ignored.
                for (var i = 0; i < sheets.Count(); i++)
                {
                    var sheet = sheets.ElementAt(i);
                    var wsPart = (WorksheetPart)workbookPart.GetPartById(sheet.Id);
                    var wsWorksheet = wsPart.Worksheet;
                    var rows = wsWorksheet.GetFirstChild<SheetData>().Elements<Row>();
                    if (rows != null && rows.Count() > 0)
                    {
                        dataTable.Columns.Add("Use", typeof(bool));
                        dataTable.Columns.Add("ID", typeof(int));

                        // Data columns are added the first time a cell letter is seen, so their
                        // order follows first appearance rather than the alphabet. For example, if
                        // row 1 holds A1 and C1 and row 2 holds B2, the columns are Use, ID, A, C,
                        // B. Cells absent from a row stay DBNull.
                        foreach (var row in rows)
                        {
                            var dataRow = dataTable.NewRow();
                            dataRow[0] = false;
                            dataRow[1] = 0;
                            foreach (var cell in row.Elements<Cell>())
                            {
                                var columnName = GetColumnName(cell.CellReference);
                                var columnNameFinal = columnName;
                                if (!dataTable.Columns.Cast<DataColumn>().Where(z => z.ColumnName == columnNameFinal)
                                        .Any()) dataTable.Columns.Add(columnName);
                                dataRow[columnName] = GetCellValue(workbookPart, cell);
                            }

                            dataTable.Rows.Add(dataRow);
                        }

                        break;
                    }
                }
            }
        }
        catch (Exception)
        {
            dataTable = new DataTable();
        }

        return dataTable;
    }

    /// <summary>
    /// Keeps the leading letters of a cell reference and stops at the first non-letter, so "AB12"
    /// gives "AB". A reference that starts with a digit gives an empty string.
    /// </summary>
    private static string GetColumnName(string name)
    {
        var columnName = string.Empty;
        foreach (var t in name)
            if (char.IsLetter(t))
                columnName += t;
            else break;
        return columnName;
    }

    /// <summary>
    /// Shared-string cells hold an index into the workbook's shared string table, and the text at
    /// that index is returned. Other cells return their raw text. If that text parses as an
    /// invariant-culture double, it is reformatted according to the cell style's number format id.
    /// Text that does not parse is returned unchanged.
    /// </summary>
    private static string GetCellValue(WorkbookPart wbPart, Cell theCell)
    {
        var value = string.Empty;
        if (theCell.DataType != null && theCell.DataType == CellValues.SharedString)
        {
            var stringTable = wbPart.SharedStringTablePart;
            value = stringTable.SharedStringTable.ChildElements[int.Parse(theCell.InnerText)].InnerText;
        }
        else
        {
            value = theCell.InnerText;
            if (theCell.CellValue != null)
                value = theCell.CellValue.Text;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture,
                    out var numericValue))
            {
                uint numberFormatId = 0;
                string formatCode = null;
                if (theCell.StyleIndex != null)
                {
                    var stylesheet = wbPart.WorkbookStylesPart.Stylesheet;
                    var cellFormat = (CellFormat)stylesheet.CellFormats
                        .ElementAt((int)theCell.StyleIndex.Value);
                    numberFormatId = cellFormat.NumberFormatId?.Value ?? 0;

                    // Format 1 rounds half away from zero, so 2.5 becomes "3". Format 2 gives two
                    // decimals, so 3.14159 becomes "3.14". Formats 0 and 49 print up to six
                    // decimals and drop trailing zeros, so 1.2300 becomes "1.23".
                    if (numberFormatId == 1)
                        value = Math.Round(numericValue, MidpointRounding.AwayFromZero)
                            .ToString(CultureInfo.InvariantCulture);
                    else if (numberFormatId == 2)
                        value = numericValue.ToString("0.00", CultureInfo.InvariantCulture);
                    else if (numberFormatId is 49 or 0)
                        value = numericValue.ToString("0.######", CultureInfo.InvariantCulture);
                    else if (numberFormatId >= 164 && stylesheet.NumberingFormats != null)
                    {
                        var customFormat = stylesheet.NumberingFormats.Elements<NumberingFormat>()
                            .FirstOrDefault(nf => nf.NumberFormatId == numberFormatId);
                        if (customFormat != null)
                        {
                            formatCode = customFormat.FormatCode?.Value;
                            formatCode = formatCode.Replace(',', '.');
                            // Only codes made of '#', '0' and '.' are applied. The number of
                            // characters after the first dot sets the decimal count, so "0.00"
                            // yields "F2" and 7.5 becomes "7.50".
                            if (!string.IsNullOrEmpty(formatCode) && Regex.IsMatch(formatCode, @"^[#0.]+$"))
                            {
                                var decimalCount = formatCode.Contains(".")
                                    ? formatCode.Split('.')[1].Length
                                    : 0;
                                value = numericValue.ToString($"F{decimalCount}",
                                    CultureInfo.InvariantCulture);
                            }
                        }
                    }
                    else
                    {
                        value = numericValue.ToString("0.######", CultureInfo.InvariantCulture);
                    }
                }
                else
                {
                    value = numericValue.ToString("0.######", CultureInfo.InvariantCulture);
                }
            }
        }

        return value;
    }

    /// <summary>
    /// Parses the whole file with a quote-aware state machine, then sizes the table to the longest
    /// row. Rows with fewer fields leave their trailing columns DBNull. A missing copy or an empty
    /// file returns an empty table. Any exception is swallowed, so a failure part-way can return a
    /// table with columns and only some rows.
    /// </summary>
    public static DataTable GetDataFromCsvFiles(string strFilePath)
    {
        var dataTable = new DataTable();
        try
        {
            var copyFilePath = FileSystemBL.CopyExcelFileToTemp(strFilePath);

            if (!File.Exists(copyFilePath)) return dataTable;
            //Read source file data
            var lines = File.ReadAllLines(copyFilePath);
            if (lines.Length == 0) return dataTable;
            // Only the first five lines are sampled to choose the delimiter.
            var delimeter = DetectDelimiter(string.Join("\n", lines.Take(5)));

            var rows = new List<List<string>>();
            var currentField = new StringBuilder();
            var currentRow = new List<string>();
            var inQuotes = false;

            foreach (var line in lines)
            {
                // A line read while a quoted field is still open continues that field, so the line
                // break removed by ReadAllLines is put back into the value.
                if (inQuotes) currentField.Append(Environment.NewLine);

                for (var i = 0; i < line.Length; i++)
                {
                    var currentChar = line[i];

                    if (inQuotes)
                    {
                        if (currentChar == '"')
                        {
                            // Inside quotes, a doubled quote is stored as one literal quote and
                            // both characters are consumed. A single quote closes the field, and
                            // any characters after it up to the next delimiter are appended
                            // unquoted.
                            if (i + 1 < line.Length && line[i + 1] == '"')
                            {
                                currentField.Append('"');
                                i++;
                            }
                            else
                            {
                                inQuotes = false;
                            }
                        }
                        else
                        {
                            currentField.Append(currentChar);
                        }
                    }
                    else
                    {
                        if (currentChar == delimeter)
                        {
                            currentRow.Add(currentField.ToString());
                            currentField.Clear();
                        }
                        else if (currentChar == '"' && currentField.ToString().Trim().Length == 0)
                        {
                            inQuotes = true;
                        }
                        else
                        {
                            currentField.Append(currentChar);
                        }
                    }
                }

                // A row is committed only at the end of a line where no quote is open, so one
                // record may span several physical lines.
                if (!inQuotes)
                {
                    currentRow.Add(currentField.ToString());
                    currentField.Clear();

                    rows.Add(new List<string>(currentRow));
                    currentRow.Clear();
                }
            }

            // An unterminated quote at end of file still flushes the pending field and row instead
            // of losing them.
            if (inQuotes)
            {
                currentRow.Add(currentField.ToString());
                rows.Add(new List<string>(currentRow));
            }


            if (rows.Count == 0) return dataTable;

            //Add columns
            var maxColumns = 0;
            foreach (var row in rows)
                if (row.Count > maxColumns)
                    maxColumns = row.Count;

            dataTable.Columns.Add("Use", typeof(bool));
            dataTable.Columns.Add("ID", typeof(int));

            for (var col = 0; col < maxColumns; col++) dataTable.Columns.Add(GetExcelColumnName(col + 1));

            //Add rows
            foreach (var fields in rows)
            {
                var dr = dataTable.NewRow();
                dr[0] = false;
                dr[1] = 0;
                for (var i = 0; i < fields.Count; i++)
                    if (i < maxColumns)
                        dr[i + 2] = fields[i];
                dataTable.Rows.Add(dr);
            }
        }
        catch (Exception)
        {
        }

        return dataTable;
    }

    /// <summary>
    /// A delimiter wins only with a strictly higher count than both rivals. Any tie, including a
    /// sample with none of the three characters, falls back to tab. For example, 4 commas, 4
    /// semicolons and 0 tabs gives tab.
    /// </summary>
    private static char DetectDelimiter(string sampleText)
    {
        var commaCount = sampleText.Count(c => c == ',');
        var semicolonCount = sampleText.Count(c => c == ';');
        var tabCount = sampleText.Count(c => c == '\t');

        if (semicolonCount > commaCount && semicolonCount > tabCount)
            return ';';
        if (commaCount > semicolonCount && commaCount > tabCount)
            return ',';
        return '\t';
    }

    /// <summary>
    /// Converts a 1-based number to spreadsheet letters in bijective base 26. For 28: (28-1)%26=1
    /// gives 'B', then (28-1)/26=1; next (1-1)%26=0 gives 'A', then 0, so the result is "AB". A
    /// value of 0 or less gives an empty string.
    /// </summary>
    private static string GetExcelColumnName(int columnNumber)
    {
        const int alphabetLength = 26;
        var columnName = string.Empty;

        while (columnNumber > 0)
        {
            var modulo = (columnNumber - 1) % alphabetLength;
            columnName = Convert.ToChar('A' + modulo) + columnName;
            columnNumber = (columnNumber - 1) / alphabetLength;
        }

        return columnName;
    }

    /// <summary>
    /// Reads the copy with DataSet.ReadXml in Auto mode and uses only the first inferred table,
    /// renaming its columns by position. Unlike the Excel and CSV readers, the catch rethrows, so a
    /// file that yields no table surfaces as an exception to the caller.
    /// </summary>
    private static DataTable GetDataFromXmlFiles(string srcFilePath)
    {
        var dataTable = new DataTable();
        try
        {
            var copyFilePath = FileSystemBL.CopyExcelFileToTemp(srcFilePath);
            var dataSet = new DataSet();
            dataSet.ReadXml(copyFilePath, XmlReadMode.Auto);
            var dt = dataSet.Tables[0];

            dataTable.Columns.Add("Use", typeof(bool));
            dataTable.Columns.Add("ID", typeof(int));

            for (var i = 0; i < dt.Columns.Count; i++)
            {
                var columnName = GetExcelColumnName(i + 1);
                dataTable.Columns.Add(columnName);
            }

            for (var j = 0; j < dt.Rows.Count; j++)
            {
                var dataRow = dataTable.NewRow();
                dataRow[0] = false;
                dataRow[1] = 0;
                for (var i = 0; i < dt.Columns.Count; i++)
                    dataRow[i + 2] = dt.Rows[j][i];
                dataTable.Rows.Add(dataRow);
            }
        }
        catch (Exception)
        {
            throw;
        }

        return dataTable;
    }
}
