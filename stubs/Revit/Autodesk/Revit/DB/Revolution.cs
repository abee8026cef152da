// Stand-in for the host (Revit API): a sketch profile revolved about an axis line.
namespace Autodesk.Revit.DB
{
    public class Revolution : GenericForm
    {
        public ModelCurve Axis { get; set; }
        public double EndAngle { get; set; }
        public Sketch Sketch { get; set; }
        public double StartAngle { get; set; }
    }
}
