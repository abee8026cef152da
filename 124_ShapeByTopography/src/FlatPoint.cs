/*
 * Extends Revit's XYZ with Flatten, which returns a new XYZ projected onto Z = 0.
 */
using Autodesk.Revit.DB;

namespace ShapeByTopography
{
    public class FlatPoint : XYZ
    {
        public FlatPoint() { }
        public XYZ Flatten() { return new XYZ(X, Y, 0); }
    }
}
