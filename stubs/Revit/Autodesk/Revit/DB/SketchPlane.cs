// Stand-in for the host (Revit API): a plane that model lines are drawn on.
namespace Autodesk.Revit.DB
{
    public class SketchPlane : Element
    {
        public static SketchPlane Create(Document document, Plane plane) => document.AddElement(new SketchPlane { Plane = plane });

        public Plane GetPlane() => Plane;

        private Plane Plane { get; set; }
    }
}
