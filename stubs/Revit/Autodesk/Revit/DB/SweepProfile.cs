// Stand-in for the host (Revit API): the profile a sweep or swept blend takes.
namespace Autodesk.Revit.DB
{
    public abstract class SweepProfile
    {
    }
}
