// Stand-in for the host (Revit API): the kinds of resolution a failure can offer.
namespace Autodesk.Revit.DB
{
    public enum FailureResolutionType
    {
        Invalid = -1,
        Default,
        DeleteElements,
        FixElements,
        UnlockConstraints,
        DetachElements,
        QuitEditMode,
        SetValue,
        SaveDocument,
        ShowElements,
        CreateElements,
        MoveElements,
        Others
    }
}
