// Stand-in for the host (Revit API): how a selection dialog of the host was closed.
namespace Autodesk.Revit.UI
{
    public enum ItemSelectionDialogResult
    {
        Canceled,
        Confirmed
    }
}
