// Stand-in for the host (Revit API): an edit scope that opens one topography surface for point edits until it commits.
namespace Autodesk.Revit.DB.Architecture
{
    public class TopographyEditScope
    {
        private readonly Document _document;
        private TopographySurface _surface;

        public TopographyEditScope(Document document, string transactionName)
        {
            _document = document;
        }

        public TransactionStatus Commit(IFailuresPreprocessor failuresPreprocessor)
        {
            if (!IsActive)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The edit scope is not active.");
            _surface.EditScope = null;
            _surface = null;
            return TransactionStatus.Committed;
        }

        public bool IsActive => _surface != null;

        public ElementId Start(ElementId topoSurfaceId)
        {
            if (IsActive || !(_document.GetElement(topoSurfaceId) is TopographySurface surface))
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The edit scope cannot start on the element.");
            _surface = surface;
            surface.EditScope = this;
            return topoSurfaceId;
        }
    }
}
