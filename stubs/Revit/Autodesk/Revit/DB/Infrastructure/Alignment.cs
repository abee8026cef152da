// Stand-in for the host (Revit API): an alignment element of the host's infrastructure API. The
// host creates and updates alignments through members it keeps non-public (reached by
// reflection); the stand-in holds none of them, so such calls find no method.
namespace Autodesk.Revit.DB.Infrastructure
{
    public class Alignment
    {
        private Alignment(Element element)
        {
            Element = element;
        }

        public Element Element { get; }
    }
}
