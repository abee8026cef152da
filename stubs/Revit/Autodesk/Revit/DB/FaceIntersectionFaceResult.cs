// Stand-in for the host (Revit API): whether two faces meet.
namespace Autodesk.Revit.DB
{
    public enum FaceIntersectionFaceResult
    {
        NonIntersecting,
        Intersecting,
        Failure
    }
}
