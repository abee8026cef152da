// Stand-in for the host (Revit API): a line pattern, held as an element.
namespace Autodesk.Revit.DB
{
    public class LinePatternElement : Element
    {
        /// <summary>The host's solid line pattern is built in: it has a fixed id and no element.</summary>
        public static ElementId GetSolidPatternId() => new ElementId(-3000010);
    }
}
