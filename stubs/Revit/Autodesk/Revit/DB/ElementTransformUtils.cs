// Stand-in for the host (Revit API): copies and moves elements; a moved element's box follows its location, unless that location cannot move.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public static class ElementTransformUtils
    {
        public static ICollection<ElementId> CopyElement(Document document, ElementId elementToCopy, XYZ translation) =>
            throw new Autodesk.Revit.Exceptions.InvalidOperationException("The stand-in does not copy elements.");

        public static void MoveElement(Document document, ElementId elementToMove, XYZ translation) =>
            MoveElements(document, new List<ElementId> { elementToMove }, translation);

        public static void MoveElements(Document document, ICollection<ElementId> elementsToMove, XYZ translation)
        {
            foreach (var id in elementsToMove)
            {
                var element = document.GetElement(id) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not in the document.");
                element.Location?.Move(translation);
            }
        }
    }
}
