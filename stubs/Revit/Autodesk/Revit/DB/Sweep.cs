// Stand-in for the host (Revit API): a profile swept along a sketched or 3D path.
namespace Autodesk.Revit.DB
{
    public class Sweep : GenericForm
    {
        public Path3d Path3d { get; set; }
        public Sketch PathSketch { get; set; }
        public Sketch ProfileSketch { get; set; }
    }
}
