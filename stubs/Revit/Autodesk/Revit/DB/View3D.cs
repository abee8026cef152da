// Stand-in for the host (Revit API): a 3D view with its orientation.
namespace Autodesk.Revit.DB
{
    public class View3D : View
    {
        private ViewOrientation3D _orientation = new ViewOrientation3D(XYZ.Zero, XYZ.BasisY, XYZ.BasisZ.Negate());

        public ViewOrientation3D GetOrientation() => _orientation;

        public bool IsLocked { get; set; }

        public void SetOrientation(ViewOrientation3D orientation) => _orientation = orientation;
    }
}
