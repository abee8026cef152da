// Stand-in for the host (Revit API): moves elements; a moved element takes its bounding box along, unless its location cannot move.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public static class ElementTransformUtils
    {
        public static void MoveElements(Document document, ICollection<ElementId> elementsToMove, XYZ translation)
        {
            foreach (var id in elementsToMove)
            {
                var element = document.GetElement(id) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not in the document.");
                if (element.Location != null && !element.Location.Move(translation))
                    continue;
                var box = element.get_BoundingBox(null);
                if (box != null)
                {
                    box.Min = box.Min + translation;
                    box.Max = box.Max + translation;
                }
            }
        }
    }
}
