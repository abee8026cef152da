/*
 * Loads a tabular file into a DataTable, with the reader chosen by the file's extension: .xlsx and
 * .xlsm through the Open XML SDK, .csv through a quote-aware parser, and .xml through DataSet.
 * Each reader that fills data adds two leading columns, a bool "*" set to false and an int "№" set
 * to 0. These are followed by data columns named with spreadsheet-style letters, so consumers
 * address cells by letter whatever the source. The spreadsheet, CSV and XML readers catch every
 * exception and return whatever table they had built so far, which may be empty or partly filled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

internal static class TableReader
{
    /// <summary>
    /// The extension is lowered with ToLower, so matching ignores case. Any other extension returns
    /// null, while the readers return a table even on failure, so null signals only an unsupported
    /// type.
    /// </summary>
    public static DataTable ReadTable(string _File)
    {
        string _FileExtension = Path.GetExtension(_File).ToLower();
        switch (_FileExtension)
        {
            case ".xls":
                return ReadExcelFileXls(_File);
            case ".xlsx":
            case ".xlsm":
                return ReadExcelFileOpenXml(_File); 
            case ".csv":
                return ReadCsv(_File);
            case ".xml":
                return ReadExcelFileXml(_File);
        }
        return null;
    }
    private static string GetColumnLetter(int columnNumber)
    {
        int dividend = columnNumber;
        string columnName = string.Empty;
        while (dividend > 0)
        {
            int modulo = (dividend - 1) % 26;
            columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
            dividend = (dividend - modulo) / 26;
        }
        return columnName;
    }
    private static DataTable ReadExcelFileXls(string _Path)
    {
        DataTable dataReturn = new DataTable();
        return dataReturn;
    }
    private static DataTable ReadExcelFileOpenXml(string _Path)
    {
        DataTable dataReturn = new DataTable();
        try
        {
            // Reading goes through the path returned by TempFileCopier.CopyToTempFolder, and
            // nothing is read unless that path exists.
            string strPathFull = TempFileCopier.CopyToTempFolder(_Path);
            if (File.Exists(strPathFull))
            {
                using (SpreadsheetDocument SpreadsheetDoc = SpreadsheetDocument.Open(strPathFull, false))
                {
                    WorkbookPart workbookPart = SpreadsheetDoc.WorkbookPart;
                    IEnumerable<Sheet> sheets = workbookPart.Workbook.Descendants<Sheet>();


                    // Empty sheets are skipped with continue, and the break at the end of the body
                    // stops the loop after the first sheet that has rows, so only that sheet is
                    // loaded.
                    for (int index = 0; index < sheets.Count(); index++)
                    {
                        // Выбираем ячейки - строки с данными
                        Sheet theSheet = sheets.ElementAt(index);

                        WorksheetPart worksheetPart = (WorksheetPart)workbookPart.GetPartById(theSheet.Id);
                        Worksheet worksheet = worksheetPart.Worksheet;
                        IEnumerable<Row> rows = worksheet.GetFirstChild<SheetData>().Elements<Row>();

                        /* If the worksheet does not contain a row, then try the next sheet. */
                        if (rows == null || rows.Count() <= 0)
                        {
                            continue;
                        }

                        // Создаем строку-заголовок
                        dataReturn.Columns.Add("*", typeof(bool));
                        dataReturn.Columns.Add("№", typeof(int));
                        /* Loop through the Worksheet rows */
                        foreach (Row r in rows)
                        {
                            DataRow dr = dataReturn.NewRow();
                            dr[0] = false;
                            dr[1] = 0;
                            foreach (Cell c in r.Elements<Cell>())
                            {
                                // Columns are keyed by the letters of the cell reference, so "C7"
                                // gives "C". Each column is added the first time its letter
                                // appears, so column order follows first appearance across rows
                                // rather than alphabetical order. Cells absent from a row stay
                                // DBNull.
                                string columnName = GetExcelColumnName(c.CellReference);
                                if (dataReturn.Columns.Cast<DataColumn>().Where(a => a.ColumnName.Equals(columnName)).Any() == false)
                                {
                                    dataReturn.Columns.Add(columnName);
                                }
                                dr[columnName] = GetCellValue(workbookPart, c);
                            }
                            dataReturn.Rows.Add(dr);
                        }

                        break;
                    }
                }
            }
        }
        catch (Exception)
        {
        }

        return dataReturn;
    }
    private static string GetExcelColumnName(string cellReference)
    {
        string columnReference = "";

        foreach (Char ch in cellReference)
        {
            if (Char.IsLetter(ch))
            {
                columnReference += ch;
            }
            else
            {
                break;
            }
        }
        return columnReference;
    }
    /// <summary>
    /// A shared-string cell is looked up by its index in the shared string table. Any other cell
    /// takes its CellValue text. If that text parses as an invariant-culture number, it is
    /// reformatted from the cell's number format; otherwise the text is returned unchanged.
    /// </summary>
    private static string GetCellValue(WorkbookPart workbookPart, Cell theCell)
    {
        string value = string.Empty;

        if (theCell.DataType != null && theCell.DataType.Value == CellValues.SharedString)
        {
            SharedStringTablePart stringTablePart = workbookPart.SharedStringTablePart;
            value = stringTablePart.SharedStringTable.ChildElements[int.Parse(theCell.InnerText)].InnerText;
        }
        else
        {
            value = theCell.InnerText;
            if (theCell.CellValue != null)
            {
                value = theCell.CellValue.Text;
            }

            double n;
            if (double.TryParse(value,
                System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture,
                out n))
            {
                uint numberFormatId = 0;
                string formatCode = null;

                // ...then check cell formatting...
                if (theCell.StyleIndex != null)
                {
                    Stylesheet styleSheet = workbookPart.WorkbookStylesPart.Stylesheet;
                    CellFormat cellFormat = (CellFormat)styleSheet.CellFormats.ElementAt((int)theCell.StyleIndex.Value);
                    numberFormatId = cellFormat.NumberFormatId?.Value ?? 0;

                    // ...stop and return an integer if formatted as such...
                    if (numberFormatId == 1)
                    {
                        // Math.Round uses banker's rounding by default, so 2.5 becomes "2" and 3.5
                        // becomes "4".
                        value = Math.Round(n).ToString(CultureInfo.InvariantCulture);
                    }
                    else if (numberFormatId == 2)
                    {
                        value = n.ToString("0.00", CultureInfo.InvariantCulture);
                    }
                    //... return three-decimal if styleId is 49 or 0
                    else if (numberFormatId == 49 || numberFormatId == 0)
                    {
                        // Built-in ids below 164 other than 1 and 2 also end with three decimals
                        // through the else branch below, as does any id when the stylesheet has no
                        // NumberingFormats. For example, 5 becomes "5.000".
                        value = n.ToString("0.000", CultureInfo.InvariantCulture);
                    }
                    // ...or return number with three comma values.
                    else
                    {

                        // Find the appropriate number format.
                        // Numbering format identifiers 0 through 163 are reserved by OpenXML.
                        if (numberFormatId >= 164 && styleSheet.NumberingFormats != null)
                        {
                            var codeFormat = (from v in styleSheet.NumberingFormats.Elements<NumberingFormat>()
                                              where v.NumberFormatId?.Value == numberFormatId
                                              select v).FirstOrDefault();

                            // Retrieve format code from NumberingFormat object.
                            if (codeFormat != null)
                            {
                                formatCode = codeFormat.FormatCode?.Value;
                                // Commas become dots before the pattern check, so the digit count
                                // is taken from the text after the first dot.
                                formatCode = formatCode.Replace(',', '.');
                            }

                        }
                        else
                        {
                            value = n.ToString("0.000", CultureInfo.InvariantCulture);
                        }

                        // Only codes made purely of digits, dots and hashes are applied. For
                        // example, "0.00" gives F2, turning 3.14159 into "3.14", and "0" gives F0.
                        // A custom id whose code is not found, or whose code holds other
                        // characters, leaves the raw cell text.
                        if (!string.IsNullOrEmpty(formatCode) && System.Text.RegularExpressions.Regex.IsMatch(formatCode, @"^[\d\.\#]*$"))
                        {
                            // Read number of digits
                            int digits = formatCode.Contains(".") ? formatCode.Split('.')[1].Length : 0;

                            // Set a new format
                            value = n.ToString($"F{digits}", CultureInfo.InvariantCulture);
                        }
                    }
                }
                else
                {
                    // Otherwise assume it to be a number with three comma values...
                    value = n.ToString("0.000", CultureInfo.InvariantCulture);
                }
            }
        }

        return value;
    }

    /// <summary>
    /// Copies the file through TempFileCopier like the spreadsheet reader and splits records with a
    /// small state machine that honours quoted fields. It then builds one letter-named column for
    /// each field of the widest record.
    /// </summary>
    public static DataTable ReadCsv(string _Path)
    {
        DataTable dataReturn = new DataTable();
        // Define new return value
        try
        {
            string strPathFull = TempFileCopier.CopyToTempFolder(_Path);
            if (File.Exists(strPathFull) == false)
            {
                // if file does not exist, return empty data table
                return dataReturn;
            }
            // Read all lines from file
            string[] lines = File.ReadAllLines(strPathFull);

            if (lines.Length == 0)
            {
                // if file is empty, return emty data table
                return dataReturn;
            }

            // Define delimiter
            char chDelimiter = FindCSVDelimiter(string.Join("\r\n", lines.Take(5)));

            List<List<string>> lstLines = new List<List<string>>();

            // Sntitialize list string builder to appemd csv value
            StringBuilder sbValue = new StringBuilder();

            // Set flag for quote processing
            List<string> lstValues = new List<string>();
            // bInQuotes persists across lines. When a line ends inside a quoted field, the record
            // stays open, a newline is appended to the value, and parsing continues on the next
            // line. For example, lines a,"x and y",b give the fields a, x-newline-y and b.
            bool bInQuotes = false;
            foreach (string line in lines)
            {
                if (bInQuotes == true)
                {
                    sbValue.Append(System.Environment.NewLine);
                }
                for (int i = 0; i < line.Length; i++)
                {
                    char ch = line[i];
                    if (bInQuotes == true)
                    {
                        if (ch == '\"')
                        {
                            if ((i + 1) < line.Length)
                            {
                                // A doubled quote inside a quoted field is an escaped quote, so
                                // "x""y" yields x"y.
                                if (line[i + 1] == '\"')
                                {
                                    sbValue.Append('\"');
                                    i++;
                                    continue;
                                }
                                else
                                {
                                    // Customary closing bracket
                                    bInQuotes = false;
                                    continue;
                                }
                            }
                            else
                            {
                                // Close this concatenated cycle
                                bInQuotes = false;
                                continue;
                            }
                        }
                        else sbValue.Append(ch);
                    }
                    // Define value limits
                    else
                    {
                        if (ch == chDelimiter)
                        {
                            lstValues.Add(sbValue.ToString());
                            // Discharge string builder
                            sbValue.Clear();
                        }
                        else
                        {
                            // A quote opens a quoted field only when nothing but whitespace
                            // precedes it in the field, and that whitespace stays in the value. A
                            // quote later in an unquoted field is kept as an ordinary character,
                            // and text after a closing quote is appended to the same field until
                            // the next delimiter.
                            if ((ch == '"') && (sbValue.ToString().Trim().Length == 0))
                            {
                                // Set flag for quote processing
                                bInQuotes = true;
                            }
                            else sbValue.Append(ch);
                        }
                    }
                }
                if (bInQuotes == false)
                {
                    lstValues.Add(sbValue.ToString());
                    // Discharge string builder
                    sbValue.Clear();
                    lstLines.Add(new List<string>(lstValues));
                    lstValues.Clear();
                }
            }
            // An unterminated quote at the end of the file still yields its last partial record,
            // whose final field runs to the end of the file.
            if (bInQuotes == true)
            {
                lstValues.Add(sbValue.ToString());
                lstLines.Add(new List<string>(lstValues));
            }

            if (lstLines.Count == 0)
            {
                // If no lines, then return empty list
                return dataReturn;
            }

            // Records may have different field counts. The widest sets the column count, and
            // shorter records leave their trailing cells DBNull.
            int iMaxColumns = 0;
            foreach (List<string> lstValuesLine in lstLines)
            {
                if (lstValuesLine.Count > iMaxColumns) iMaxColumns = lstValuesLine.Count;
            }
            dataReturn.Columns.Add("*", typeof(bool));
            dataReturn.Columns.Add("№", typeof(int));
            for (int _iColumn = 0; _iColumn < iMaxColumns; _iColumn++)
            {
                dataReturn.Columns.Add(Encode(_iColumn + 1));
            }
            foreach (List<string> lstValuesLine in lstLines)
            {
                DataRow dataRowNew = dataReturn.NewRow();
                dataRowNew[0] = false;
                dataRowNew[1] = 0;
                for (int iValueIndex = 0; iValueIndex < iMaxColumns; iValueIndex++)
                {
                    if (iValueIndex < lstValuesLine.Count)
                        dataRowNew[iValueIndex + 2] = lstValuesLine[iValueIndex];
                }
                dataReturn.Rows.Add(dataRowNew);
            }
        }
        catch (Exception) { }

        return dataReturn;
    }

    /// <summary>
    /// Counts semicolons, commas and tabs in the first five lines and picks a symbol only when it
    /// strictly outnumbers both others. Ties, and text with none of them, fall back to tab, so
    /// three of each gives a tab.
    /// </summary>
    private static char FindCSVDelimiter(string strCSV)
    {
        // ";" delimiter
        int iCountDotWithCom = strCSV.Count(v => v == ';');
        // "," delimiter
        int iCountCOMWithDot = strCSV.Count(v => v == ',');
        // "Char 0x0009"
        int iCountTab = strCSV.Count(v => v == '\t');

        // Choose more frequently encountered symbol

        if ((iCountDotWithCom > iCountCOMWithDot) && (iCountDotWithCom > iCountTab)) { return ';'; }
        if ((iCountCOMWithDot > iCountDotWithCom) && (iCountCOMWithDot > iCountTab)) { return ','; }
        return '\t';
    }

    /// <summary>
    /// Converts a 1-based column number to bijective base-26 letters: 1 gives "A", 26 gives "Z" and
    /// 27 gives "AA". For 28, (28-1)%26 is 1, giving "B", and (28-1)/26 is 1, giving "A", so the
    /// result is "AB". Zero or negative input gives an empty string.
    /// </summary>
    private static string Encode(int number)
    {
        string result;
        const int bits = 26;
        result = string.Empty;
        while (number > 0)
        {
            int result1 = (number - 1) % bits;
            result = "ABCDEFGHIJKLMNOPQRSTUVWXYZ"[result1] + result;
            number = (number - 1) / bits;
        }
        return result;
    }

    /// <summary>
    /// Unlike the other readers, reads the given path directly without a temporary copy, and loads
    /// only the first table that DataSet.ReadXml infers. If no table is found, the index throws and
    /// an empty table with no columns is returned.
    /// </summary>
    private static DataTable ReadExcelFileXml(string _Path)
    {
        DataTable dataReturn = new DataTable();
        // Define new return value
        try
        {
            DataSet ds = new DataSet();
            // Define new data set
            ds.ReadXml(_Path, XmlReadMode.Auto);
            // Get source data table
            DataTable sourceTable = ds.Tables[0];
            dataReturn.Columns.Add("*", typeof(bool));
            dataReturn.Columns.Add("№", typeof(int));
            // Create columns
            for (int _iColumn = 0; _iColumn < sourceTable.Columns.Count; _iColumn++)
            {
                string _columnName = Encode(_iColumn + 1); dataReturn.Columns.Add(_columnName);
            }
            for (int _iRow = 0; _iRow < sourceTable.Rows.Count; _iRow++)
            {
                DataRow dataRowNew = dataReturn.NewRow();
                dataRowNew[0] = false;
                dataRowNew[1] = 0;
                for (int _iColumn = 0; _iColumn < sourceTable.Columns.Count; _iColumn++)
                {
                    // Values are copied by position, so the source column names are replaced by
                    // the letters A, B, C and onward.
                    dataRowNew[_iColumn + 2] = sourceTable.Rows[_iRow][_iColumn];
                }
                dataReturn.Rows.Add(dataRowNew);
            }
        }
        catch (Exception) { }
        return dataReturn;
    }
}
