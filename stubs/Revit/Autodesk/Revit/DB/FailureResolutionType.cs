// Stand-in for the host (Revit API): kinds of failure resolutions.

namespace Autodesk.Revit.DB
{
    public enum FailureResolutionType
    {
        Invalid = -1,
        Default = 0,
        FixElements = 1,
        DetachElements = 2,
        QuitEditMode = 3,
        SetValue = 4,
        DeleteElements = 5,
        SkipElements = 6,
        SaveDocument = 7,
        ShowElements = 8,
        UnlockConstraints = 9,
        CreateElements = 10,
        MoveElements = 11,
        Others = 63
    }
}
