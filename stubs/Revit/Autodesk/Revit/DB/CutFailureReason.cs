// Stand-in for the host (Revit API): why one element can not cut another.

namespace Autodesk.Revit.DB
{
    public enum CutFailureReason
    {
        CutAllowed,
        CutAlreadyExists,
        CutNotAllowed
    }
}
