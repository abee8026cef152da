// Stand-in for the host (Revit API): an instance's geometry, as placed in the model.
namespace Autodesk.Revit.DB
{
    public class GeometryInstance : GeometryObject
    {
        private readonly GeometryElement _geometry;

        /// <summary>Stand-in only: an instance whose placed geometry is the given one.</summary>
        public GeometryInstance(GeometryElement geometry)
        {
            _geometry = geometry;
        }

        public GeometryElement GetInstanceGeometry() => _geometry;

        public GeometryElement GetInstanceGeometry(Transform transform) => _geometry.GetTransformed(transform);
    }
}
