using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Autodesk.Revit.DB.Structure;
using Color = System.Drawing.Color;
using DataTable = System.Data.DataTable;
using View = Autodesk.Revit.DB.View;

namespace PlantingFamilyManager.Main
{
    public static class TableManagementBL
    {
        /// <summary>
        /// Sorts rows by columnName separately within each block bounded by rows whose
        /// "GroupHeader" value is true, so headers keep their positions. Every row must hold a
        /// non-null bool in "GroupHeader", or the cast throws.
        /// </summary>
        public static void SortBetweenSpecialRows(string columnName, DataView dataView)
        {
            var spectialRowIndexList = new List<int>();
            for (var index = 0; index < dataView.Table.Rows.Count; index++)
            {
                if ((bool)dataView.Table.Rows[index]["GroupHeader"])
                    spectialRowIndexList.Add(index);
            }

            // With no header rows there is nothing to keep in place, so the whole view is sorted
            // directly.
            if (spectialRowIndexList.Count == 0)
            {
                dataView.Sort = columnName;
                return;
            }

            // Row count is added as an end marker, so the block after the last header is bounded
            // like the others. Headers at 0 and 4 in seven rows give [0, 4, 7].
            spectialRowIndexList.Add(dataView.Table.Rows.Count);
            // The view's sort is cleared. The rows are written back by position into the table
            // itself, so a row filter on the view does not shift them.
            dataView.Sort = string.Empty;

            // Each block ends just before its header, so headers are never sorted or moved.
            for (var index = 0; index < spectialRowIndexList.Count; index++)
            {
                var upRowIndex = (index == 0) ? 0 : (spectialRowIndexList[index - 1] + 1);
                var downRowIndex = spectialRowIndexList[index] - 1;

                var twoRowInstance = new DataView(dataView.Table);

                // Rows are read from the table in stored order and their values copied into a
                // list, so writing back below does not change the rows still being read.
                var sortedByOnlyTheseRows =
                    dataView.Table.AsEnumerable().Skip(upRowIndex).Take(downRowIndex - upRowIndex + 1).OrderBy(x => x[columnName]).Select(x => x.ItemArray).ToList();

                var rowCounter = 0;
                foreach (var sortedRowInstance in sortedByOnlyTheseRows)
                {
                    for (var i = 0; i < dataView.Table.Columns.Count; i++)
                        dataView.Table.Rows[upRowIndex + rowCounter][i] = sortedRowInstance[i];

                    rowCounter++;
                }
            }
        }

    }
}
