/*
 * Implements IReferenceCollector purely by delegation. Visible references for a view and its
 * categories come from the visibility definer, and filtering references against host references
 * goes to the extractor's ResolveReferences. It keeps no state beyond the two collaborators set in
 * the constructor.
 */
using Autodesk.Revit.DB;
using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS;
using System.Collections.Generic;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class VisibleReferenceProvider : IReferenceCollector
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
        // The arguments pass through unchanged, so the results and any failures are those of
        // ResolveReferences.
        return this.referenceExtractor.ResolveReferences(document, viewId, references, hostReferences);
    }
}
