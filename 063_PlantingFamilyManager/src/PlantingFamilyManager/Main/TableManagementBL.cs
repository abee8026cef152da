/*
 * Sorts a DataView's table by one column, but only inside each run of rows lying between rows
 * whose IsSpecialForSorting flag is true, so flagged rows keep their positions. With no flagged
 * row it just sets the view's Sort. Otherwise it clears Sort and rewrites row values in place in
 * the underlying table, one segment at a time.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Main
{
    public static class TableManagementBL
    {
        public static void SortBetweenSpecialRows(string columnName, DataView dataView)
        {
            var specialRows = new List<int>();
            int rowIndex, indexRow;
            for (int i = 0; i < dataView.Table.Rows.Count; i++)
            {
                // Each row must hold a bool here; a DBNull value makes the cast throw.
                if ((bool)dataView.Table.Rows[i]["IsSpecialForSorting"])
                {
                    specialRows.Add(i);
                }
            }

            if(specialRows.Count == 0)
            {
                dataView.Sort = columnName;
                return;
            }

            // The row count closes the last segment: flags at rows 2 and 5 of 8 rows give [2,5,8]
            // and segments 0–1, 3–4 and 6–7.
            specialRows.Add(dataView.Table.Rows.Count);
            dataView.Sort = string.Empty;

            for (int i = 0; i < specialRows.Count; i++)
            {
                indexRow = i == 0 ? 0 : specialRows[i - 1] + 1;
                int lastRow = specialRows[i] - 1;
                var newView = new DataView(dataView.Table);
                // The values are copied out before the loop below overwrites the same table's rows.
                var resultRows = dataView.Table.AsEnumerable().Skip(indexRow).Take(lastRow - indexRow+1).OrderBy(a => a[columnName]).Select(a => a.ItemArray).ToList();

                rowIndex = 0;

                foreach (var item in resultRows)
                {
                    for (int z = 0; z < dataView.Table.Columns.Count; z++)
                    {
                        // Values are written by position into the table itself, so a row filter
                        // on the view does not shift them.
                        dataView.Table.Rows[indexRow + rowIndex][z] = item[z];
                    }

                    rowIndex++;
                }
            }
        }
    }
}
