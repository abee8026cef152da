// Stand-in for the host (Revit API): an element whose shape is given geometry.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class DirectShape : Element
    {
        public static DirectShape CreateElement(Document document, ElementId categoryId) => document.AddElement(new DirectShape { Category = Category.GetCategory(document, categoryId) });

        public void SetShape(IList<GeometryObject> shape)
        {
            Geometry.Clear();
            foreach (var geometry in shape)
                Geometry.Add(geometry);
        }
    }
}
