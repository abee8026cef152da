// Stand-in for the host (Revit API): an element holding geometry that the caller hands in.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class DirectShape : Element
    {
        private DirectShapeOptions _options = new DirectShapeOptions();
        private List<GeometryObject> _shape = new List<GeometryObject>();

        public static DirectShape CreateElement(Document document, ElementId categoryId)
        {
            var shape = new DirectShape { Category = Category.GetCategory(document, categoryId) };
            return document.AddElement(shape);
        }

        public DirectShapeOptions GetOptions() => _options;

        public void SetName(string name) => Name = name;

        public void SetOptions(DirectShapeOptions options) => _options = options;

        public void SetShape(IList<GeometryObject> shape) => _shape = shape.ToList();

        public override GeometryElement get_Geometry(Options options) => new GeometryElement(_shape);
    }
}
