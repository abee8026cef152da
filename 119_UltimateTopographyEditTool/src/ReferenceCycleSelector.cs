/*
 * Keeps a persistent highlighted set of edit items made from Revit references, and lets repeated
 * picks on one reference cycle through alternative reference groups. HandlePick advances an index
 * through the grouper's groups and temporarily marks that group with Undo. HandleSelection expands
 * a single reference that matches the picked item into the current group, applies the chosen
 * highlight mode and then reverts the temporary marks with Redo before resetting the cycle. Items
 * are recreated from the topography source on every call, so set membership depends on
 * IEditCommand equality. _backupHighlightsForCurve must be set by HighlightElementsInNew, Unselect
 * or ClearSelection before the other members use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ReferenceCycleSelector : ISelectionHandler2
{
    private readonly ITopographySource _topographySource;
    private readonly IReferenceGrouper3 _referenceGrouper;
    private readonly IReferenceComparer _referenceComparer;

    /// <summary>
    /// The persistent highlighted set; as a HashSet it ignores items that compare equal to ones
    /// already held.
    /// </summary>
    private HashSet<IEditCommand> _backupHighlightsForCurve;
    /// <summary>
    /// Item made from the latest pick; a later reference continues the cycle only if it compares
    /// equal to this.
    /// </summary>
    private IEditCommand _currentItem;
    /// <summary>
    /// Index of the reference group currently shown in the cycle; zero means the first group or no
    /// cycle.
    /// </summary>
    private int _selectedCurveReferencesCounter;
    /// <summary>
    /// Items of the current cycle group that were marked with Undo; UnhighlightElementsForCurve
    /// reverts them with Redo.
    /// </summary>
    private IList<IEditCommand> _highlightedElementsForCurve;

    public ReferenceCycleSelector(ITopographySource topographySource, 
        IReferenceGrouper3 referenceGrouper, IReferenceComparer referenceComparer)
    {
        _topographySource = topographySource;
        _referenceGrouper = referenceGrouper;
        _referenceComparer = referenceComparer;
    }

    public IList<Reference> GetHighlightedElementsForCurve()
    {
        return _backupHighlightsForCurve.Select(x => x.GetReference()).ToList();
    }

    public IList<IEditCommand> GetHighlightedItems()
    {
        return _backupHighlightsForCurve.ToList();
    }

    /// <summary>
    /// Returns the single reference unless a cycle is active on the same reference with a non-zero
    /// index, in which case the current group's references are returned instead.
    /// </summary>
    public IList<Reference> GetCycleReferences(Reference newCurveReference)
    {
        if (_currentItem == null)
        {
            return new List<Reference> {newCurveReference};
        }

        if (!_referenceComparer.Compare(_currentItem.GetReference(), newCurveReference))
        {
            return new List<Reference> { newCurveReference};
        }

        if (_selectedCurveReferencesCounter == 0)
        {
            return new List<Reference> { newCurveReference };
        }

        if (_highlightedElementsForCurve == null)
        {
            return new List<Reference> { newCurveReference };
        }

        return _highlightedElementsForCurve
            .Select(x => x.GetReference())
            .ToList();
    }

    public void HandleSelection(IList<Reference> references, HighlightMode option)
    {
        if (references.Any() && references.Count == 1)
        {
            references = GetCycleReferences(references.First());
        }

        switch (option)
        {
            case HighlightMode.HighlightNew:
                HighlightElementsInNew(references);
                break;
            case HighlightMode.AddToHighlighted:
                AddToHighlightedElements(references);
                break;
            case HighlightMode.Unhighlight:
                UnhighlightElements(references);
                break;
            case HighlightMode.Invert:
                InvertHighlight(references);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(option), option, null);
        }

        // Always reverts the temporary cycle marks and resets the cycle after the mode is applied,
        // so the next pick starts a fresh cycle.
        UnhighlightElementsForCurve();
        CancelSelection();
    }

    /// <summary>
    /// Resets the cycle state without calling Redo; callers that need the marks reverted run
    /// UnhighlightElementsForCurve first, as HandleSelection does.
    /// </summary>
    public void CancelSelection()
    {
        _highlightedElementsForCurve = new List<IEditCommand>();
        _selectedCurveReferencesCounter = 0;
        _currentItem = null;
    }

    /// <summary>
    /// Unlike GetCycleItems, this has no null guard, so the cycle list must have been initialised
    /// first.
    /// </summary>
    public bool IsAnyCurveReferenceSelected()
    {
        return _highlightedElementsForCurve.Any();
    }

    public IList<IEditCommand> GetCycleItems()
    {
        return _highlightedElementsForCurve ?? new List<IEditCommand>();
    }

    /// <summary>
    /// Splits the items by their current state: unhighlighted ones are highlighted and added to the
    /// set, and highlighted ones are passed through Execute and removed from it.
    /// </summary>
    private void InvertHighlight(IList<Reference> references)
    {
        var items = references
            .Select(CreateItem)
            .ToList();

        var toHighlight = items
            .Where(x => !x.IsHighlighted())
            .ToList();

        var toUnhighlight = items
            .Where(x => x.IsHighlighted())
            .ToList();

        HighlightItems(toHighlight);
        UnhighlightItems(toUnhighlight);
    }

    private void UnhighlightItems(IList<IEditCommand> items)
    {
        foreach (var item in items)
        {
            item.Execute();
            if (_backupHighlightsForCurve.Contains(item))
            {
                _backupHighlightsForCurve.Remove(item);
            }
        }
    }

    private void HighlightItems(IList<IEditCommand> items)
    {
        foreach (var item in items)
        {
            item.Highlight();
            _backupHighlightsForCurve.Add(item);
        }
    }

    private void UnhighlightElements(IList<Reference> references)
    {
        // Only items that are highlighted now go through Execute, which is the step these
        // unhighlight paths use; the others are ignored.
        foreach (var item in references
            .Select(CreateItem)
            .Where(x => x.IsHighlighted())
            .ToList())
        {
            item.Execute();
            if (_backupHighlightsForCurve.Contains(item))
            {
                _backupHighlightsForCurve.Remove(item);
            }
        }
    }

    /// <summary>
    /// ConvertToOriginalReference highlights any item not yet highlighted, and only items absent
    /// from the set are added.
    /// </summary>
    private void AddToHighlightedElements(IList<Reference> references)
    {
        foreach (var item in ConvertToOriginalReference(references))
        {
            if (!_backupHighlightsForCurve.Contains(item))
            {
                _backupHighlightsForCurve.Add(item);
            }
        }
    }

    /// <summary>
    /// Runs Execute on every item of the old set and then replaces the set with the new references'
    /// items, which are highlighted along the way.
    /// </summary>
    private void HighlightElementsInNew(IList<Reference> references)
    {
        ResetHighlighted();
        var newReferences = ConvertToOriginalReference(references);
        _backupHighlightsForCurve = new HashSet<IEditCommand>(newReferences);
    }

    private void ResetHighlighted()
    {
        if (_backupHighlightsForCurve == null)
        {
            return;
        }

        foreach (var backupHighlightsForCurve in _backupHighlightsForCurve)
        {
            backupHighlightsForCurve.Execute();
        }
    }

    private IList<IEditCommand> ConvertToOriginalReference(IList<Reference> references)
    {
        var list = new List<IEditCommand>();
        foreach (var reference in references)
        {
            var originalReference = CreateItem(reference);
            
            list.Add(originalReference);

            if (!originalReference.IsHighlighted())
            {
                originalReference.Highlight();
            }
        }

        return list;
    }

    private IEditCommand CreateItem(Reference reference)
    {
        return _topographySource.CreateFromReference(reference);
    }

    /// <summary>
    /// Each pick moves to the next group, wrapping around. The index continues from the stored
    /// counter even when a different reference is picked, until a reset sets it to 0.
    /// </summary>
    public void HandlePick(UIDocument document, Reference reference)
    {
        var foundWallOptions = _referenceGrouper.GroupReferences(reference);
        var indexOfOption = CalculateNewConfigurationsMasterIndex(foundWallOptions.Count);
        var optionToUse = foundWallOptions[indexOfOption];
        _selectedCurveReferencesCounter = indexOfOption;
        _currentItem = CreateItem(reference);
        SelectCycle(optionToUse);
    }

    /// <summary>
    /// Reverts the cycle marks and resets the cycle while leaving the persistent highlighted set
    /// untouched.
    /// </summary>
    public void ClearCycle()
    {
        UnhighlightElementsForCurve();
        _selectedCurveReferencesCounter = 0;
        _highlightedElementsForCurve = new List<IEditCommand>();
        _currentItem = null;
    }

    /// <summary>
    /// False when the reference is null or nothing has been picked yet; otherwise the comparer
    /// decides.
    /// </summary>
    public bool CompareReference(Reference reference)
    {
        if (reference == null)
        {
            return false;
        }
        
        if (_currentItem == null)
        {
            return false;
        }
        
        return _referenceComparer.Compare(reference, _currentItem.GetReference());
    }

    /// <summary>
    /// Resets all state, including the persistent set, without reverting or un-highlighting any
    /// item; ClearSelection leaves the same state.
    /// </summary>
    public void Unselect()
    {
        _currentItem = null;
        _backupHighlightsForCurve = new HashSet<IEditCommand>();
        _selectedCurveReferencesCounter = 0;
        _highlightedElementsForCurve = new List<IEditCommand>();
    }

    public void ClearSelection()
    {
        _backupHighlightsForCurve = new HashSet<IEditCommand>();
        _highlightedElementsForCurve = new List<IEditCommand>();
        _selectedCurveReferencesCounter = 0;
        _currentItem = null;
    }

    /// <summary>
    /// Replaces the picked item without touching the counter or the cycle group.
    /// </summary>
    public void SetCurrentItem(Reference reference)
    {
        _currentItem = CreateItem(reference);
    }

    /// <summary>
    /// Example with 3 groups: counter 0 gives 1, 1 gives 2, and 2 wraps to 0.
    /// </summary>
    private int CalculateNewConfigurationsMasterIndex(int countOfConfigurations)
    {
        if (_selectedCurveReferencesCounter < countOfConfigurations - 1)
        {
            return _selectedCurveReferencesCounter + 1;
        }

        return 0;
    }

    /// <summary>
    /// Reverts the previous group's marks before marking the new group, so only one group is marked
    /// at a time.
    /// </summary>
    private void SelectCycle(List<Reference> references)
    {
        UnhighlightElementsForCurve();
        _highlightedElementsForCurve = CorrectLineSelections(references);
    }

    private void UnhighlightElementsForCurve()
    {
        if (_highlightedElementsForCurve == null || !_highlightedElementsForCurve.Any())
        {
            return;
        }

        foreach (var item in _highlightedElementsForCurve)
        {
            item.Redo();
        }
    }

    /// <summary>
    /// Marks with Undo and keeps only items that are not highlighted, so the later Redo never
    /// touches items in the persistent highlight.
    /// </summary>
    private IList<IEditCommand> CorrectLineSelections(List<Reference> references)
    {
        var list = new List<IEditCommand>();
        foreach (var reference in references)
        {
            var referenceOriginal = CreateItem(reference);
            if (!referenceOriginal.IsHighlighted())
            {
                referenceOriginal.Undo();
                list.Add(referenceOriginal);
            }
        }
        
        return list;
    }
}
