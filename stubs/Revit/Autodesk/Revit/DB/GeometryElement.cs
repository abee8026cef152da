// Stand-in for the host (Revit API): the geometry of an element, a list of geometry objects.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> _objects;

        public GeometryElement(IEnumerable<GeometryObject> objects)
        {
            _objects = objects.ToList();
        }

        /// <summary>Nothing to free in the stand-in.</summary>
        public void Dispose()
        {
        }

        /// <summary>The box around the points of its solids, meshes and curves (null when it holds none).</summary>
        public BoundingBoxXYZ GetBoundingBox()
        {
            var points = _objects.SelectMany(Points).ToList();
            if (points.Count == 0)
                return null;
            return new BoundingBoxXYZ
            {
                Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z))
            };
        }

        private static IEnumerable<XYZ> Points(GeometryObject geometryObject)
        {
            switch (geometryObject)
            {
                case Solid solid: return solid.Edges.Cast<Edge>().SelectMany(e => e.Tessellate());
                case Mesh mesh: return mesh.Vertices;
                case Curve curve: return curve.Tessellate();
                case Point point: return new[] { point.Coord };
                case GeometryInstance instance: return instance.GetInstanceGeometry().SelectMany(Points);
                case GeometryElement element: return element.SelectMany(Points);
                default: return Enumerable.Empty<XYZ>();
            }
        }

        public IEnumerator<GeometryObject> GetEnumerator() => _objects.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public GeometryElement GetTransformed(Transform transform) => new GeometryElement(_objects.Select(o => Transformed(o, transform)));

        internal static GeometryObject Transformed(GeometryObject geometry, Transform transform)
        {
            switch (geometry)
            {
                case Face face: return face.Transformed(transform);
                case Mesh mesh: return mesh.get_Transformed(transform);
                case Solid solid: return SolidUtils.CreateTransformed(solid, transform);
                case Curve curve: return curve.CreateTransformed(transform);
                case GeometryElement element: return element.GetTransformed(transform);
                case GeometryInstance instance: return new GeometryInstance(instance.Symbol, instance.SymbolGeometry, transform.Multiply(instance.Transform));
                default: return geometry;
            }
        }
    }
}
