// Stand-in for the host (Revit API): the id the caller gives a piece of externally tagged geometry.
namespace Autodesk.Revit.DB
{
    public class ExternalGeometryId
    {
        private readonly string _id;

        public ExternalGeometryId(string id) => _id = id;

        public override bool Equals(object obj) => obj is ExternalGeometryId other && other._id == _id;

        public override int GetHashCode() => _id?.GetHashCode() ?? 0;

        public override string ToString() => _id;
    }
}
