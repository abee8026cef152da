using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class SelectionCommand : IRevitExternalCommand
{
    private readonly IElementSelectionFilter _selectionFilter;
    private readonly IResultApplier _resultApplier;
    private readonly IElementDisplay _elementDisplay;
    private readonly HighlightSettings _highlightSettings;
    private Autodesk.Revit.UI.Selection.Selection _selection;
    private Document _document;

    public SelectionCommand(IElementSelectionFilter selectionFilter, IResultApplier resultApplier, IElementDisplay elementDisplay, HighlightSettings highlightSettings)
    {
        _selectionFilter = selectionFilter;
        _resultApplier = resultApplier;
        _elementDisplay = elementDisplay;
        _highlightSettings = highlightSettings;
    }

    /// <summary>
    /// Only captures the active selection and document; it selects nothing by itself.
    /// </summary>
    public void Execute(UIApplication application)
    {
        _selection = application.ActiveUIDocument.Selection;
        _document = application.ActiveUIDocument.Document;
    }

    /// <summary>
    /// The pick of the existing surface: the element picked (one that the filter allows) is shown; control goes back to
    /// the workflow whether it was picked or the pick was cancelled, and the session carries on.
    /// </summary>
    public bool Execute()
    {
        _resultApplier.Apply(LineSource.Workflow);
        try
        {
            Reference reference = _selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, _selectionFilter.CreateDefaultFilter());
            ShowElement(reference.ElementId);
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        {
        }
        return false;
    }

    /// <summary>
    /// Showing an element and updating the highlight settings change the model, so they run inside
    /// one transaction.
    /// </summary>
    private void ShowElement(ElementId elementId)
    {
        using (var transaction = new Transaction(_document))
        {
            transaction.Start(ResourceStrings.Get(81269337));
            _elementDisplay.ShowElement(elementId);
            // The count is taken after ShowElement, so it includes the element just shown.
            _highlightSettings.SetElementsCount(_elementDisplay.GetHighlightedIds().Count);
            _highlightSettings.SetElementToVisible(elementId);
            transaction.Commit();
        }
    }
}
