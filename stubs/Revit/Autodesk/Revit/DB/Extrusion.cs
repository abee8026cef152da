// Stand-in for the host (Revit API): an extrusion of a sketch profile along its plane's normal.
namespace Autodesk.Revit.DB
{
    public class Extrusion : GenericForm
    {
        public double EndOffset { get; set; }
        public Sketch Sketch { get; set; }
        public double StartOffset { get; set; }
    }
}
