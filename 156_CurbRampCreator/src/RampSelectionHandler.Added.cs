using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

// The other half of RampSelectionHandler: the preview segments its picks draw (inside the caller's transaction).
internal sealed partial class RampSelectionHandler
{
    /// <summary>
    /// A generic model shape of the segment between the two points; points closer than the
    /// tolerance draw nothing and give the invalid id, which the clean-up skips.
    /// </summary>
    private ElementId DrawModelPoint(XYZ from, XYZ to)
    {
        if (from.DistanceTo(to) < _tolerance)
            return ElementId.InvalidElementId;
        return DrawCurve(Line.CreateBound(from, to));
    }

    /// <summary>
    /// For connected points the segment follows the edge curve between them when one is given.
    /// </summary>
    private ElementId DrawModelPoint(XYZ from, XYZ to, double edgeLength, double rampWidth, Curve desiredCurve)
    {
        if (desiredCurve == null)
            return DrawModelPoint(from, to);
        return DrawCurve(desiredCurve);
    }

    private ElementId DrawCurve(Curve curve)
    {
        DirectShape shape = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
        shape.SetShape(new List<GeometryObject> { curve });
        return shape.Id;
    }
}
