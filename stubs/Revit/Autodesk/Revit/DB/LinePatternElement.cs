// Stand-in for the host (Revit API): a line pattern, held as an element.
namespace Autodesk.Revit.DB
{
    public class LinePatternElement : Element
    {
        /// <summary>A line pattern element of the pattern's name, holding the pattern.</summary>
        public static LinePatternElement Create(Document document, LinePattern linePattern) =>
            document.AddElement(new LinePatternElement { Name = linePattern.Name, LinePattern = linePattern });

        public LinePattern GetLinePattern() => LinePattern;

        public void SetLinePattern(LinePattern linePattern) => LinePattern = linePattern;
        /// <summary>The line pattern element of the given name in the document, or null.</summary>
        public static LinePatternElement GetLinePatternElementByName(Document document, string name) =>
            System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<LinePatternElement>(document.Elements), e => e.Name == name);

        /// <summary>The host's solid line pattern is built in: it has a fixed id and no element.</summary>
        public static ElementId GetSolidPatternId() => new ElementId(-3000010);

        /// <summary>Stand-in only: the pattern the element was created with.</summary>
        internal LinePattern LinePattern { get; private set; }
    }
}
