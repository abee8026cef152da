// Stand-in for the host (Revit API): geometry carrying the id its caller tagged it with.
namespace Autodesk.Revit.DB
{
    public abstract class ExternallyTaggedGeometryObject
    {
        public ExternalGeometryId ExternalId { get; protected set; }

        /// <summary>Stand-in only: the geometry a direct shape shows for it.</summary>
        internal abstract GeometryObject Geometry { get; }
    }
}
