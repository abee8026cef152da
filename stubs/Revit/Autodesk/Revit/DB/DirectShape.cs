// Stand-in for the host (Revit API): an element that holds free geometry in a category.
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public class DirectShape : Element
    {
        private List<GeometryObject> _shape = new List<GeometryObject>();
        public static DirectShape CreateElement(Document document, ElementId categoryId)
        {
            if (!document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            return document.AddElement(new DirectShape { Category = Category.GetCategory(document, categoryId) });
        }
        internal override IEnumerable<GeometryObject> BuildGeometry() => _shape.ToList();
        public void SetShape(IList<GeometryObject> shape) => _shape = shape.ToList();
    }
}
