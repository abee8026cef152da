using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The pick of straight lines (SelectionFilterFactory's line selection filter): model and detail
/// lines, and shapes whose geometry holds a line.
/// </summary>
internal sealed class CurveSelectionFilter3 : ISelectionFilter
{
    public bool AllowElement(Element elem)
    {
        if (elem is CurveElement curveElement)
            return curveElement.GeometryCurve is Line;
        var geometry = elem.get_Geometry(new Options());
        return geometry != null && geometry.OfType<Line>().Any();
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
