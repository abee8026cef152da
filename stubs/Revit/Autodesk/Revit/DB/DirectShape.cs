// Stand-in for the host (Revit API): an element whose shape is given directly as geometry.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class DirectShape : Element
    {
        public static DirectShape CreateElement(Document document, ElementId categoryId)
        {
            var shape = new DirectShape { Category = Category.GetCategory(document, categoryId) };
            return document.AddElement(shape);
        }

        public void SetShape(IList<GeometryObject> shape) => SetGeometry(shape);
    }
}
