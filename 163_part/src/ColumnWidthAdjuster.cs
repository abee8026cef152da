/*
 * Sizes each column of a schedule's body to fit its widest non-blank cell text. RefreshSchedule
 * refreshes the schedule and regenerates its document, then measures every body cell with a GDI+
 * Graphics made from a 1×1 bitmap, using a font built from that cell's style. The widest result,
 * in 96-DPI pixels, becomes the column width; a column with no measurable cell keeps its width.
 */
using System.Drawing;
using System.Linq;
using Autodesk.Revit.DB;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class ColumnWidthAdjuster : IScheduleProcessor
{
    public void RefreshSchedule(ViewSchedule schedule)
    {
        if (schedule == null) return;

        // Refreshing and regenerating first means the cell text and styles read below come from
        // the current schedule.
        schedule.RefreshData();
        schedule.Document.Regenerate();

        using (var graphics = Graphics.FromImage(new Bitmap(1, 1)))
        {
            var tableData = schedule.GetTableData().GetSectionData(SectionType.Body);
            for (var column = tableData.FirstColumnNumber; column <= tableData.LastColumnNumber; column++)
            {
                AdjustColumnWidth(column, tableData, graphics);
            }
        }
    }

    private void AdjustColumnWidth(int column, TableSectionData tableData, Graphics graphics)
    {
        // Blank or failed cells give -1, and DefaultIfEmpty gives -1 when there are no rows, so a
        // negative maximum means nothing was measured.
        var columnWidth = Enumerable.Range(tableData.FirstRowNumber, tableData.LastRowNumber - tableData.FirstRowNumber + 1)
            .Select(row => MeasureCellWidth(row, column, tableData, graphics)).DefaultIfEmpty(-1).Max();
        if (columnWidth < 0) return;

        tableData.SetColumnWidthInPixels(column, columnWidth);
    }

    private int MeasureCellWidth(int row, int column, TableSectionData tableData, Graphics graphics)
    {
        int pixelsWidth;

        try
        {
            var txt = tableData.GetCellText(row, column);
            if (string.IsNullOrWhiteSpace(txt)) return -1;

            TableCellStyle style = tableData.GetTableCellStyle(row, column);
            var fontName = style.FontName;
            var fontStyle = GetFontStyle(style);

            Font font = new Font(fontName, (float) style.TextSize, fontStyle);
            // Adds 10 of padding, then rescales to 96 DPI: text measuring 200 at DpiX 144 gives
            // (200 + 10) * 96 / 144 = 140 pixels, and at DpiX 96 it stays 210.
            pixelsWidth = (int) ((graphics.MeasureString(txt, font).Width + 10) * 96 / graphics.DpiX);
        }
        catch
        {
            pixelsWidth = -1;
        }

        return pixelsWidth;
    }

    private FontStyle GetFontStyle(TableCellStyle style)
    {
        var fontStyle = FontStyle.Regular;

        if (style.IsFontBold)
            fontStyle |= FontStyle.Bold;

        if (style.IsFontItalic)
            fontStyle |= FontStyle.Italic;

        if (style.IsFontUnderline)
            fontStyle |= FontStyle.Underline;

        return fontStyle;
    }
}
