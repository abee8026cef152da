/*
 * Selection filter that admits text notes, and model curves only when their sketch plane is
 * horizontal.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace ML.Entities.Selection.Filters
{
    public class IsogypsumOrIsogypsumTextSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            if (elem is TextNote)
            {
                return true;
            }
            else if(elem is ModelCurve modelCurve)
            {
                // The normal's cross product with Z is near zero only when the normal points
                // straight up or down, so curves drawn on vertical planes are rejected.
                return modelCurve.SketchPlane.GetPlane().Normal.CrossProduct(XYZ.BasisZ).IsAlmostEqualTo(XYZ.Zero);
            }
            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
