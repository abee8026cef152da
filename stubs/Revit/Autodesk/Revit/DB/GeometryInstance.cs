// Stand-in for the host (Revit API): an instance of symbol geometry placed by a transform.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class GeometryInstance : GeometryObject
    {
        /// <summary>Stand-in only: an instance whose placed geometry is the given one.</summary>
        public GeometryInstance(GeometryElement geometry) : this(geometry, Transform.Identity) { }

        public GeometryInstance(GeometryElement symbolGeometry, Transform transform)
        {
            SymbolGeometry = symbolGeometry;
            Transform = transform;
        }

        /// <summary>Stand-in only: an instance of the given symbol (an element type that a document holds).</summary>
        public GeometryInstance(Element symbol, GeometryElement symbolGeometry, Transform transform) : this(symbolGeometry, transform)
        {
            Symbol = symbol;
        }

        /// <summary>The document that holds the symbol (null for geometry made without one).</summary>
        public Document GetDocument() => Symbol?.Document;

        /// <summary>The symbol geometry placed by the transform (curves, meshes and solids are moved; other kinds are kept).</summary>
        public GeometryElement GetInstanceGeometry() => new GeometryElement(SymbolGeometry.Select(g =>
            g is Curve curve ? curve.CreateTransformed(Transform)
            : g is Mesh mesh ? mesh.get_Transformed(Transform)
            : g is Solid solid ? SolidUtils.CreateTransformed(solid, Transform)
            : g));

        public GeometryElement GetInstanceGeometry(Transform transform) => GetInstanceGeometry().GetTransformed(transform);

        public GeometryElement GetSymbolGeometry() => SymbolGeometry;

        public SymbolGeometryId GetSymbolGeometryId() => new SymbolGeometryId(Symbol?.Id ?? ElementId.InvalidElementId);

        /// <summary>The symbol's element, as hosts before 2024 hand it out.</summary>
        public Element Symbol { get; }

        public GeometryElement SymbolGeometry { get; }

        public Transform Transform { get; }
    }
}
