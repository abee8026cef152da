// Stand-in for the host (Revit API): a model line drawn in a document.
namespace Autodesk.Revit.DB
{
    public class ModelCurve : Element
    {
        public Curve GeometryCurve { get; set; }

        public Element LineStyle { get; set; }

        public SketchPlane SketchPlane { get; set; }
    }
}
