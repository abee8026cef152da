/*
 * Offsets elements by taking references from the document's active graphical view. It passes those
 * references, the elements resolved from the given ids and the offset to the surface aligner.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LineScatterIoC.Entities.FindMyHostManagerNS.SurfaceAlignerNS;
using System.Collections.Generic;
using System.Linq;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class SurfaceAlignHandler : IElementOffsetter
{
    private readonly IViewReferenceSource _referenceCollector;
    private readonly ISurfaceAligner _surfaceAligner;

    public SurfaceAlignHandler(IViewReferenceSource referenceCollector, ISurfaceAligner surfaceAligner)
    {
        _referenceCollector = referenceCollector;
        _surfaceAligner = surfaceAligner;
    }

    public void OffsetElements(Document doc, IList<ElementId> elementIds, double surfaceOffset)
    {
        var selectionReferences = _referenceCollector.GetViewReferences(new UIDocument(doc).ActiveGraphicalView);

        // Ids that do not resolve give null entries, and these reach the aligner as they are.
        var elements = elementIds.Select(id => doc.GetElement(id)).ToList();

        _surfaceAligner.Align(doc, elements, selectionReferences, surfaceOffset);
    }
}
