// Stand-in for the host (Revit API): the kinds of resolution a failure may offer.
namespace Autodesk.Revit.DB
{
    public enum FailureResolutionType
    {
        Invalid,
        Default,
        MoveElements,
        DeleteElements,
        FixElements,
        UnlockConstraints,
        SkipElements,
        SetValue,
        SaveDocument,
        ShowElements,
        DetachElements,
        QuitEditMode,
        UnhideElements,
        CreateElements,
        Others
    }
}
