// Stand-in for the host (Revit API): kinds of failure resolutions.

namespace Autodesk.Revit.DB
{
    public enum FailureResolutionType
    {
        Invalid = -1,
        Default = 0,
        DeleteElements = 5,
        SkipElements = 6,
        UnlockConstraints = 9,
        Others = 63
    }
}
