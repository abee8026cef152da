// Stand-in for the host (Revit API): an axis-aligned box given by its corners, with a transform.
namespace Autodesk.Revit.DB
{
    public class BoundingBoxXYZ
    {
        public bool Enabled { get; set; } = true;

        public XYZ Max { get; set; } = XYZ.Zero;

        public XYZ Min { get; set; } = XYZ.Zero;

        public Transform Transform { get; set; } = Transform.Identity;

        /// <summary>The minimum corner for 0, the maximum corner for 1.</summary>
        public XYZ get_Bounds(int bound) => bound == 0 ? Min : bound == 1 ? Max : throw new Autodesk.Revit.Exceptions.ArgumentException("The bound must be 0 or 1.");
    }
}
