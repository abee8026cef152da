using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PlantingAreaSchedule.PublicClasses;

/// <summary>
/// The planting area schedule's host finder as the softscape tool calls it (PlantingGroupBuilder):
/// the references a view shows of some categories, and which of them a host overlaps in plan. It
/// hands on to the schedule's reference collector.
/// </summary>
internal sealed class FindMyHostDefinerPublic
{
    private readonly IReferenceCollector collector = ServiceLocator.GetService<IReferenceCollector>();

    public IList<Reference> GetVisibleReferences(Document document, ElementId viewId, IList<BuiltInCategory> categories)
    {
        return collector.GetVisibleReferences(document, viewId, categories);
    }

    public IList<Reference> GetReferencesIntersectingInPlan(Document document, ElementId viewId, IList<Reference> references, IList<Reference> hostReferences)
    {
        return collector.FilterReferences(document, viewId, references, hostReferences);
    }
}
