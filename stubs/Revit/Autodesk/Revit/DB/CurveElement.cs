// Stand-in for the host (Revit API): an element drawn as a curve (a model line), on its sketch plane.

namespace Autodesk.Revit.DB
{
    public class CurveElement : Element
    {
        public Curve GeometryCurve { get; set; }

        public SketchPlane SketchPlane { get; set; }
    }
}
