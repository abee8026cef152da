// Stand-in for the host (Revit API): the plane a sketch is drawn on.

namespace Autodesk.Revit.DB
{
    public class SketchPlane : Element
    {
        private readonly Plane _plane;

        internal SketchPlane(Plane plane)
        {
            _plane = plane;
        }

        public static SketchPlane Create(Document document, Plane plane) => document.AddElement(new SketchPlane(plane));

        /// <summary>The plane of a level: horizontal at its elevation.</summary>
        public static SketchPlane Create(Document document, ElementId datumId) =>
            Create(document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, ((Level)document.GetElement(datumId)).Elevation)));

        public Plane GetPlane() => _plane;
    }
}
