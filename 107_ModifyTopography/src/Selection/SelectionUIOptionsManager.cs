/*
 * Saves Revit's five selection UI options into static fields and switches them all off with Set,
 * then restores the saved values with Reset. Calls must alternate Set then Reset. A second Set
 * before Reset overwrites the saved values with the already disabled state, so Reset would then
 * leave every option off.
 */
#region Namespaces

using Autodesk.Revit.UI;

#endregion

namespace ModifyTopography.Selection;

internal static class SelectionUIOptionsManager
{
    public static bool DragOnSelection;
    public static bool SelectLinks;
    public static bool SelectPinned;
    public static bool SelectUnderlay;

    public static bool SelectFaces;

    public static void Set()
    {
        var selectionUIOptions = SelectionUIOptions.GetSelectionUIOptions();
        DragOnSelection = selectionUIOptions.DragOnSelection;
        SelectLinks = selectionUIOptions.SelectLinks;
        SelectPinned = selectionUIOptions.SelectPinned;
        SelectUnderlay = selectionUIOptions.SelectUnderlay;
        SelectFaces = selectionUIOptions.SelectFaces;

        // Example: if SelectPinned was true, it is false after Set and true again after Reset.
        selectionUIOptions.DragOnSelection = false;
        selectionUIOptions.SelectLinks = false;
        selectionUIOptions.SelectPinned = false;
        selectionUIOptions.SelectUnderlay = false;
        selectionUIOptions.SelectFaces = false;
    }

    public static void Reset()
    {
        var selectionUIOptions = SelectionUIOptions.GetSelectionUIOptions();
        selectionUIOptions.DragOnSelection = DragOnSelection;
        selectionUIOptions.SelectLinks = SelectLinks;
        selectionUIOptions.SelectPinned = SelectPinned;
        selectionUIOptions.SelectUnderlay = SelectUnderlay;
        selectionUIOptions.SelectFaces = SelectFaces;
    }
}
