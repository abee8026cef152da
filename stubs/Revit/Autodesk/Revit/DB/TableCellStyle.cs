// Stand-in for the host (Revit API): the text style of a table cell; every cell has the default style.
namespace Autodesk.Revit.DB
{
    public class TableCellStyle
    {
        public string FontName { get; set; } = "Arial";

        public bool IsFontBold { get; set; }

        public bool IsFontItalic { get; set; }

        public bool IsFontUnderline { get; set; }

        public double TextSize { get; set; } = 8;
    }
}
