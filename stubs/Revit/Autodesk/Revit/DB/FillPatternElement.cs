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

        private FillPattern FillPattern { get; set; }

        /// <summary>A fill pattern element of the pattern's name, holding the pattern.</summary>
        public static FillPatternElement Create(Document document, FillPattern fillPattern) =>
            document.AddElement(new FillPatternElement(fillPattern));

        public void SetFillPattern(FillPattern fillPattern) => FillPattern = fillPattern;

        public FillPattern GetFillPattern() => FillPattern;
    }
}
