// Stand-in for the host (Revit API): a way to resolve a failure.

namespace Autodesk.Revit.DB
{
    public abstract class FailureResolution
    {
        internal abstract void Apply();
    }
}
