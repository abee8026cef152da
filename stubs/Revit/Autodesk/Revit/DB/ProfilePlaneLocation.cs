// Stand-in for the host (Revit API): where on the path a sweep's profile plane stands.
namespace Autodesk.Revit.DB
{
    public enum ProfilePlaneLocation
    {
        Start,
        End
    }
}
