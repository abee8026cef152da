using Autodesk.Revit.DB;
using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS;
using System.Collections.Generic;

/// <summary>
/// A thin pass-through: visibility comes from the definer and reference filtering from the
/// extractor, with nothing added on top.
/// </summary>
internal sealed class VisibleReferenceProvider : IVisibleReferenceProvider
{
    private readonly IVisibilityDefiner visibilityDefiner;
    private readonly ExtractorBase referenceExtractor;

    public VisibleReferenceProvider(IVisibilityDefiner visibilityDefiner, ExtractorBase referenceExtractor)
    {
        this.visibilityDefiner = visibilityDefiner;
        this.referenceExtractor = referenceExtractor;
    }

    public IList<Reference> GetVisibleReferences(
      Document document,
      ElementId viewId,
      IList<BuiltInCategory> categories)
    {
        return this.visibilityDefiner.GetVisibleReferences(document, viewId, categories);
    }

    public IList<Reference> FilterReferences(
      Document document,
      ElementId viewId,
      IList<Reference> references,
      IList<Reference> hostReferences)
    {
        return this.referenceExtractor.FilterReferences(document, viewId, references, hostReferences);
    }
}
