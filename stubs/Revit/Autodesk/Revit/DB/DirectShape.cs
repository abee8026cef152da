// Stand-in for the host (Revit API): an element holding geometry that the caller hands in.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class DirectShape : Element
    {
        private DirectShapeOptions _options = new DirectShapeOptions();
        private List<GeometryObject> _shape = new List<GeometryObject>();
        private readonly Dictionary<ExternalGeometryId, ExternallyTaggedGeometryObject> _tagged = new Dictionary<ExternalGeometryId, ExternallyTaggedGeometryObject>();

        internal override IEnumerable<GeometryObject> BuildGeometry() => _shape.Concat(_tagged.Values.Select(t => t.Geometry).Where(g => g != null)).ToList();

        /// <summary>Adds tagged geometry beside the shape; its id must be new to the element.</summary>
        public void AddExternallyTaggedGeometry(ExternallyTaggedGeometryObject geometry)
        {
            if (_tagged.ContainsKey(geometry.ExternalId))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The external id is already in the direct shape.");
            _tagged.Add(geometry.ExternalId, geometry);
            ResetGeometry();
        }

        public static DirectShape CreateElement(Document document, ElementId categoryId)
        {
            if (!document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            return document.AddElement(new DirectShape { Category = Category.GetCategory(document, categoryId) });
        }

        /// <summary>Adds the geometry to the shape the element already has.</summary>
        public void AppendShape(IList<GeometryObject> shape)
        {
            _shape.AddRange(shape);
            ResetGeometry();
        }

        /// <summary>Whether a direct shape may take the category: a built-in model category.</summary>
        public static bool IsValidCategoryId(ElementId categoryId, Document document) =>
            categoryId != null && categoryId.Value < 0 && Category.GetCategory(document, categoryId)?.CategoryType == CategoryType.Model;

        public DirectShapeOptions GetOptions() => _options;

        /// <summary>Solids, meshes, curves and points can be a shape.</summary>
        public bool IsValidGeometry(GeometryObject geometryObject) => geometryObject is Solid || geometryObject is Mesh || geometryObject is Curve || geometryObject is Point;

        /// <summary>Points, curves, meshes and solids make a shape.</summary>
        public bool IsValidShape(IList<GeometryObject> shape) => shape.All(g => g is Point || g is Curve || g is Mesh || g is Solid || g is PolyLine);

        public bool IsValidShape(IList<GeometryObject> shape, DirectShapeTargetViewType targetViewType) => IsValidShape(shape);

        public void RemoveExternallyTaggedGeometry(ExternalGeometryId externalId)
        {
            if (!_tagged.Remove(externalId))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The external id is not in the direct shape.");
            ResetGeometry();
        }

        public void SetName(string name) => Name = name;

        public void SetOptions(DirectShapeOptions options) => _options = options;

        public void SetShape(ShapeBuilder shapeBuilder) => SetShape(shapeBuilder.GetGeometry());

        /// <summary>The shape in every kind of view: the stand-in draws no views, so the kind is not kept.</summary>
        public void SetShape(IList<GeometryObject> shape, DirectShapeTargetViewType targetViewType) => SetShape(shape);

        public void SetShape(IList<GeometryObject> shape)
        {
            _shape = shape.ToList();
            ResetGeometry();
        }
    }
}
