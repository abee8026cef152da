// Stand-in for the host (Revit API): options of one formatting call: its own format options and whether the unit symbol is shown.
namespace Autodesk.Revit.DB
{
    public class FormatValueOptions
    {
        public bool AppendUnitSymbol { get; set; }

        /// <summary>Stand-in only: the format options set, or null for the document's own.</summary>
        internal FormatOptions FormatOptions { get; private set; }

        public void SetFormatOptions(FormatOptions formatOptions) => FormatOptions = formatOptions?.Copy();
    }
}
