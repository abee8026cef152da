// Stand-in for the host (Revit API): an element made of one curve, drawn on its sketch plane.
namespace Autodesk.Revit.DB
{
    public class CurveElement : Element
    {
        public SketchPlane SketchPlane { get; set; }
    }
}
