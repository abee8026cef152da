/*
 * Tracks which consumers, found through the injected lookup from Revit references, count as
 * highlighted, and lets the user cycle through groups of sub-references around an anchor.
 * Highlight sends a batch through one of four modes: it calls Highlight on consumers it adds and
 * StartConsumer on consumers it drops. HighlightReference moves a cycle index through the
 * provider's groups and calls StopConsumer on each group member not yet highlighted. A later
 * single-reference Highlight on the anchor then takes the whole group, and each Highlight call
 * ends the cycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ReferenceHighlighter : IHighlighter
{
    private readonly IConsumerLookup consumerLookup;
    private readonly ISubReferenceProvider subReferenceProvider;
    private readonly IReferenceComparer referenceComparer;
    /// <summary>
    /// Null until HighlightNew mode, ClearHighlights or Commit assigns it; the getters and the
    /// other modes read it without a null check.
    /// </summary>
    private HashSet<IConsumerActions> highlighted;
    /// <summary>
    /// Consumer of the reference last given to HighlightReference or SetAnchor; null means no cycle
    /// is anchored.
    /// </summary>
    private IConsumerActions anchor;
    /// <summary>
    /// Index into the provider's sub-reference groups; 0 means resolveSelection uses no group.
    /// </summary>
    private int cycleIndex;
    /// <summary>
    /// Members of the current cycle group that were not highlighted when the group was shown.
    /// </summary>
    private IList<IConsumerActions> cycleConsumers;

    public ReferenceHighlighter(IConsumerLookup lookup, ISubReferenceProvider provider, IReferenceComparer comparer)
    {
        consumerLookup = lookup;
        subReferenceProvider = provider;
        referenceComparer = comparer;
    }

    public IList<Reference> GetHighlightedElements()
    {
        return highlighted.Select(consumer => consumer.GetReference()).ToList();
    }

    public IList<IConsumerActions> GetHighlightedConsumers()
    {
        return highlighted.ToList();
    }

    /// <summary>
    /// Replaces one reference with the current group only when it matches the anchor and the cycle
    /// has moved past index 0; otherwise the reference is returned as given.
    /// </summary>
    private IList<Reference> resolveSelection(Reference reference)
    {
        if (anchor == null)
        {
            return new List<Reference> {reference};
        }
        
        if (!referenceComparer.Compare(anchor.GetReference(), reference))
        {
            return new List<Reference> {reference};
        }

        if (cycleIndex == 0)
        {
            return new List<Reference> {reference};
        }

        if (cycleConsumers == null)
        {
            return new List<Reference> {reference};
        }
        
        return cycleConsumers.Select(consumer => consumer.GetReference()).ToList();
    }

    public void Highlight(IList<Reference> references, HighlightMode mode)
    {
        // Only a single reference can stand for a cycle group; a batch is used as it is.
        if (references.Any() && references.Count == 1)
        {
            references = resolveSelection(references.First());
        }
        
        switch (mode)
        {
            case HighlightMode.HighlightNew:
                highlightReferences(references);
                break;
            case HighlightMode.AddToHighlighted:
                addToHighlighted(references);
                break;
            case HighlightMode.Unhighlight:
                unhighlightReferences(references);
                break;
            case HighlightMode.Invert:
                invertHighlight(references);
                break;
            default:
                throw new ArgumentOutOfRangeException(ResourceCache.GetString(2099176607), mode, null);
        }
        
        // Ends the cycle preview whatever the mode: group members still not highlighted get
        // StartConsumer, and the index and list are reset.
        hideHiddenReferences();
        cycleConsumers = new List<IConsumerActions>();
        cycleIndex = 0;
    }
    
    private void invertHighlight(IList<Reference> references)
    {
        var consumers = references.Select(lookupConsumer).ToList();
        // Each consumer's own IsHighlighted state decides which list it joins, so the action flips
        // that state.
        var toHighlight = consumers.Where(consumer => !consumer.IsHighlighted()).ToList();
        var toUnhighlight = consumers.Where(consumer => consumer.IsHighlighted()).ToList();
        
        // toHighlight is a list of consumers, so this binds to the consumer overload, which adds
        // to the set rather than replacing it.
        highlightReferences(toHighlight);
        unhighlightConsumers(toUnhighlight);
    }

    private void unhighlightConsumers(IList<IConsumerActions> consumers)
    {
        foreach (IConsumerActions consumer in consumers)
        {
            consumer.StartConsumer();
            if (highlighted.Contains(consumer))
            {
                highlighted.Remove(consumer);
            }
        }
    }

    private void highlightReferences(IList<IConsumerActions> consumers)
    {
        foreach (IConsumerActions consumer in consumers)
        {
            consumer.Highlight();
            highlighted.Add(consumer);
        }
    }

    /// <summary>
    /// Unhighlights the given references.
    /// </summary>
    private void unhighlightReferences(IList<Reference> references)
    {
        // Consumers that do not report IsHighlighted are skipped and get no StartConsumer call.
        var consumers = references.Select(resolveConsumer).Where(consumer => consumer.IsHighlighted()).ToList();
        foreach (IConsumerActions consumer in consumers)
        {
            consumer.StartConsumer();
            if (highlighted.Contains(consumer))
            {
                highlighted.Remove(consumer);
            }
        }
    }

    private void addToHighlighted(IList<Reference> references)
    {
        // The helper has already called Highlight where needed; here the consumers are only
        // recorded, and earlier entries stay in the set.
        foreach (IConsumerActions consumer in getMatchingSolidTrianglesFromRevitReferences(references))
        {
            if (!highlighted.Contains(consumer))
            {
                highlighted.Add(consumer);
            }
        }
    }

    private void highlightReferences(IList<Reference> references)
    {
        // The old set gets StartConsumer before it is replaced; a consumer in both sets then gets
        // Highlight again if it no longer reports highlighted.
        hideHighlightedReferences();
        IList<IConsumerActions> consumers = getMatchingSolidTrianglesFromRevitReferences(references);
        highlighted = new HashSet<IConsumerActions>(consumers);
    }

    private void hideHighlightedReferences()
    {
        foreach (IConsumerActions consumer in highlighted ?? Enumerable.Empty<IConsumerActions>())
        {
            consumer.StartConsumer();
        }
    }

    /// <summary>
    /// Keeps input order and duplicates; Highlight is called only on consumers not already
    /// highlighted.
    /// </summary>
    private IList<IConsumerActions> getMatchingSolidTrianglesFromRevitReferences(IList<Reference> references)
    {
        var consumers = new List<IConsumerActions>();
        foreach (Reference reference in references)
        {
            IConsumerActions consumer = getMatchingSolidCoefficientsFromRevitReference(reference);
            consumers.Add(consumer);
            
            if (!consumer.IsHighlighted())
            {
                consumer.Highlight();
            }
        }
        return consumers;
    }

    private IConsumerActions getMatchingSolidCoefficientsFromRevitReference(Reference reference)
    {
        return consumerLookup.FindConsumer(reference);
    }

    public void HighlightReference(UIDocument document, Reference reference)
    {
        // Each inner list is one group, and each call moves the cycle on by one group.
        IList<List<Reference>> subReferences = subReferenceProvider.SubReferences(reference);
        // With three groups, calls starting from index 0 pick 1, 2, 0, 1; with one group the index
        // stays 0.
        int index = nextCycleIndex(subReferences.Count);
        List<Reference> cycle = subReferences[index];
        
        cycleIndex = index;
        // The anchor is the clicked reference's own consumer, so a later single-reference
        // Highlight on it resolves to this group.
        anchor = getMatchingSolidCoefficientsFromRevitReference(reference);
        
        addLinesContainingReference(cycle);
    }

    /// <summary>
    /// Unlike ClearHighlights and Commit, this calls StartConsumer on the previewed group and
    /// leaves the highlighted set untouched.
    /// </summary>
    public void ResetCycle()
    {
        hideHiddenReferences();
        cycleIndex = 0;
        cycleConsumers = new List<IConsumerActions>();
        anchor = null;
    }

    /// <summary>
    /// Checks only for a match with the anchor, not membership in the highlighted set.
    /// </summary>
    public bool IsHighlighted(Reference reference)
    {
        if (reference == null)
        {
            return false;
        }
        if (anchor == null)
        {
            return false;
        }

        return referenceComparer.Compare(reference, anchor.GetReference());
    }

    /// <summary>
    /// Only resets fields; no consumer gets StartConsumer, so shown highlights remain.
    /// </summary>
    public void ClearHighlights()
    {
        anchor = null;
        highlighted = new HashSet<IConsumerActions>();
        cycleIndex = 0;
        cycleConsumers = new List<IConsumerActions>();
    }

    public void Commit()
    {
        highlighted = new HashSet<IConsumerActions>();
        cycleConsumers = new List<IConsumerActions>();
        cycleIndex = 0;
        anchor = null;
    }

    public void SetAnchor(Reference reference)
    {
        anchor = getMatchingSolidCoefficientsFromRevitReference(reference);
    }
    
    private int nextCycleIndex(int count)
    {
        if (cycleIndex < count - 1)
        {
            return cycleIndex + 1;
        } 
        
        return 0;
    }
    
    private void addLinesContainingReference(List<Reference> references)
    {
        // Undoes the previous group's preview before the next group is built.
        hideHiddenReferences();
        cycleConsumers = getMatchingSolidsFromRevitReferences(references);
    }

    private void hideHiddenReferences()
    {
        if (!(cycleConsumers?.Any() ?? false)) return;
        
        foreach (IConsumerActions consumer in cycleConsumers)
        {
            // Members highlighted after the preview began keep their highlight.
            if (!consumer.IsHighlighted())
            {
                consumer.StartConsumer();
            }
        }
    }
    
    private IList<IConsumerActions> getMatchingSolidsFromRevitReferences(List<Reference> references)
    {
        List<IConsumerActions> consumers = new List<IConsumerActions>();
        foreach (Reference reference in references)
        {
            IConsumerActions consumer = getMatchingSolidCoefficientsFromRevitReference(reference);
            // Consumers that are already highlighted are left out of the group, so undoing the
            // preview never calls StartConsumer on them.
            if (!consumer.IsHighlighted())
            {
                consumer.StopConsumer();
                consumers.Add(consumer);
            }
        }
        return consumers;
    }
    
    private IConsumerActions lookupConsumer(Reference reference)
    {
        return consumerLookup.FindConsumer(reference);
    }

    private IConsumerActions resolveConsumer(Reference reference)
    {
        return consumerLookup.FindConsumer(reference);
    }
}
