// Stand-in for the host (Revit API): the quick access toolbar: its undo/redo stack.
namespace UIFrameworkServices
{
    public static class QuickAccessToolBarService
    {
    }
}
