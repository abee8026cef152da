/*
 * Hands out one consumer per reference. A lookup first asks each registered consumer whether it
 * accepts the reference. Only when none does is a new consumer built from the type of the element
 * the reference resolves to, and that consumer is then registered. The parameterless FindConsumer
 * starts a new empty list and must run before any lookup, because the list is null until it does.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names


internal sealed class ReferenceTargetResolver : IConsumerLookup
{
    private readonly IReferenceComparer referenceComparer;
    private IList<IConsumerActions> consumers;

    public ReferenceTargetResolver(IReferenceComparer comparer)
    {
        referenceComparer = comparer;
    }

    public IConsumerActions FindConsumer(Reference reference)
    {
        return FindExisting(reference) ?? CreateAndRegister(reference);
    }

    public void FindConsumer()
    {
        consumers = new List<IConsumerActions>();
    }

    private IConsumerActions CreateAndRegister(Reference reference)
    {
        var consumer = CreateConsumer(reference);
        consumers.Add(consumer);
        return consumer;
    }

    private IConsumerActions CreateConsumer(Reference reference)
    {
        var element = ServiceLocator.ent().Document.GetElement(reference);
        // A TopographySurface gets a LinkedCurveSelectionTracker, link and import instances get a
        // LinkedGeometryPreview, and every other element type gets a ViewOverrideHighlighter.
        switch (element)
        {
            case TopographySurface _:
                return new LinkedCurveSelectionTracker(reference);
            case RevitLinkInstance _:
                return new LinkedGeometryPreview(reference);
            case ImportInstance _:
                return new LinkedGeometryPreview(reference);
            default:
                return new ViewOverrideHighlighter(reference);
        }
    }

    private bool IsLinkedImport(RevitLinkInstance link, Reference reference)
    {
        return link.GetLinkDocument().GetElement(reference.LinkedElementId) is ImportInstance;
    }

    private IConsumerActions FindExisting(Reference reference)
    {
        // Returns the first registered consumer whose check accepts the reference, or null, which
        // makes FindConsumer create and register a new one.
        return consumers.FirstOrDefault(matchesReference);

        bool matchesReference(IConsumerActions consumer)
        {
            return consumer.__n48c5dee37d62249a3223e288(reference);
        }
    }
}
