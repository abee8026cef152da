// Stand-in for the host (Revit API): an instance of a linked model, placed by a transform.
namespace Autodesk.Revit.DB
{
    public class RevitLinkInstance : Instance
    {
        public RevitLinkInstance(Document linkDocument, Transform totalTransform)
        {
            LinkDocument = linkDocument;
            TotalTransform = totalTransform;
        }

        public Document GetLinkDocument() => LinkDocument;

        public Transform GetTotalTransform() => new Transform(TotalTransform);

        private Document LinkDocument { get; }

        private Transform TotalTransform { get; }
    }
}
