/*
 * Contract reducing a point sequence to a simplified list of curves within a Document.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.CurveSimplifierNS
{
    public interface ICurveSimplifier
    {
        IList<Curve> Simplify(Document doc, IList<XYZ> points);
    }
}
