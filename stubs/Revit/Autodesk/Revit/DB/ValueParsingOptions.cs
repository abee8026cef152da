// Stand-in for the host (Revit API): how text is read as a value: the format options to read it with.
namespace Autodesk.Revit.DB
{
    public class ValueParsingOptions
    {
        public FormatOptions GetFormatOptions() => FormatOptions;

        public void SetFormatOptions(FormatOptions formatOptions) => FormatOptions = formatOptions;

        private FormatOptions FormatOptions { get; set; }
    }
}
