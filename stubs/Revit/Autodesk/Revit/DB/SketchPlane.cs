// Stand-in for the host (Revit API): a work plane held as an element.
namespace Autodesk.Revit.DB
{
    public class SketchPlane : Element
    {
        private Plane _plane;

        public static SketchPlane Create(Document document, Plane plane) => document.AddElement(new SketchPlane { _plane = plane });

        public Plane GetPlane() => _plane;
    }
}
