// Stand-in for the host (Revit API): the camera of the view the host draws: where the eye stands.
namespace Autodesk.Revit.DB.DirectContext3D
{
    public class Camera
    {
        public XYZ EyePosition { get; set; } = XYZ.Zero;
    }
}
