/*
 * Holds segment and sketch editors, an R-tree point comparer, an element resolver, an event
 * service and an element cache for an IDocumentHandler2, plus a document.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopoBorderTask : IDocumentHandler2
{
    private readonly ISegmentEditor segmentEditor;
    private readonly ISketchEditor sketchEditor;
    private readonly IRTreeXYZComparer comparer;
    private readonly ElementResolver elementResolver;
    private readonly EventService eventService;
    private readonly ElementCache elementCache;
    /// <summary>
    /// The constructor does not set _doc, so it is null until assigned; the six services are stored
    /// as passed, with no null check.
    /// </summary>
    private Document _doc;
    public TopoBorderTask(ISegmentEditor segmentEditor, ISketchEditor sketchEditor, IRTreeXYZComparer comparer, ElementResolver elementResolver, EventService eventService, ElementCache elementCache)
    {
        this.segmentEditor = segmentEditor;
        this.sketchEditor = sketchEditor;
        this.comparer = comparer;
        this.elementResolver = elementResolver;
        this.eventService = eventService;
        this.elementCache = elementCache;
    }
}
