namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Handles reference sets and single picks; clear and cancel are separate operations.
/// </summary>
internal interface ISelectionHandler2
{
    void HandleSelection(System.Collections.Generic.IList<Autodesk.Revit.DB.Reference> references, HighlightMode mode);
    void HandlePick(Autodesk.Revit.UI.UIDocument uiDocument, Autodesk.Revit.DB.Reference reference);
    void ClearSelection();
    void CancelSelection();
}
