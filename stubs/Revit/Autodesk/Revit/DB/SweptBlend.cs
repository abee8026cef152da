// Stand-in for the host (Revit API): a blend of two profiles swept along a path.
namespace Autodesk.Revit.DB
{
    public class SweptBlend : GenericForm
    {
        public CurveArrArray BottomProfile { get; set; } = new CurveArrArray();
        public Sketch BottomSketch { get; set; }
        public Sketch PathSketch { get; set; }
        public CurveArrArray TopProfile { get; set; } = new CurveArrArray();
        public Sketch TopSketch { get; set; }
    }
}
