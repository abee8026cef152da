// Stand-in for the host (Revit API): copies and moves elements.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public static class ElementTransformUtils
    {
        public static ICollection<ElementId> CopyElement(Document document, ElementId elementToCopy, XYZ translation) =>
            throw new Autodesk.Revit.Exceptions.InvalidOperationException("The stand-in does not copy elements.");

        public static void MoveElement(Document document, ElementId elementToMove, XYZ translation)
        {
            Element element = document.GetElement(elementToMove);
            if (element?.Location is LocationPoint point)
                point.Point = point.Point + translation;
            else if (element?.Location is LocationCurve curve)
                curve.Curve = curve.Curve.CreateTransformed(Transform.CreateTranslation(translation));
        }
    }
}
