// Stand-in for the host (Revit API): a tagged piece of geometry that is no boundary representation (a mesh).
namespace Autodesk.Revit.DB
{
    public class ExternallyTaggedNonBRep : ExternallyTaggedGeometryObject
    {
        private readonly Mesh _mesh;

        public ExternallyTaggedNonBRep(ExternalGeometryId externalId, Mesh mesh)
        {
            ExternalId = externalId;
            _mesh = mesh;
        }

        internal override GeometryObject Geometry => _mesh;
    }
}
