// Stand-in for the host (Revit API): a linked model an export enters.
namespace Autodesk.Revit.DB
{
    public class LinkNode
    {
        internal LinkNode(Document linkDocument)
        {
            LinkDocument = linkDocument;
        }

        public Document GetDocument() => LinkDocument;

        private Document LinkDocument { get; }
    }
}
