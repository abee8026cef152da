// Stand-in for the host (Revit API): a blend form of a family document.
namespace Autodesk.Revit.DB
{
    public class Blend : GenericForm
    {
        public CurveArrArray BottomProfile { get; set; } = new CurveArrArray();
        public Sketch BottomSketch { get; set; }
        public CurveArrArray TopProfile { get; set; } = new CurveArrArray();
        public Sketch TopSketch { get; set; }
    }
}
