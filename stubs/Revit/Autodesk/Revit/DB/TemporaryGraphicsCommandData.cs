// Stand-in for the host (Revit API): what a click on a temporary graphic hands its handler: the document and the graphic's index.
namespace Autodesk.Revit.DB
{
    public class TemporaryGraphicsCommandData
    {
        public TemporaryGraphicsCommandData(Document document, int index)
        {
            Document = document;
            Index = index;
        }

        public Document Document { get; }

        public int Index { get; }
    }
}
