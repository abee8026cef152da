// Stand-in for the host (Revit API): an axis-aligned box given by its corners, with a transform.
namespace Autodesk.Revit.DB
{
    public class BoundingBoxXYZ
    {
        public bool Enabled { get; set; } = true;

        public XYZ Max { get; set; } = XYZ.Zero;

        public XYZ Min { get; set; } = XYZ.Zero;

        public Transform Transform { get; set; } = Transform.Identity;
    }
}
