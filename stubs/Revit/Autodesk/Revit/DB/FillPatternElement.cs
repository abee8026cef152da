// Stand-in for the host (Revit API): a fill pattern, held as an element.
namespace Autodesk.Revit.DB
{
    public class FillPatternElement : Element
    {
        public FillPatternElement(FillPattern fillPattern)
        {
            FillPattern = fillPattern;
            Name = fillPattern.Name;
        }

        private FillPattern FillPattern { get; }

        public FillPattern GetFillPattern() => FillPattern;
    }
}
