/*
 * Serves as a Revit 2D export context on top of ExporterInstance. Only element begin holds logic;
 * face edges and silhouettes always proceed, and element end does nothing.
 */
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.RevitExporterNS;

/// <summary>
/// The implementation of the Instance export_context.
/// </summary>
internal sealed class RevitColorExporter : ExporterInstance, IExportContext2D
{
    public RevitColorExporter(Document document, ElementFilter filter) : base(document, filter)
    {
    }

    /// <summary>
    /// The base OnElementAction, given the element id, decides whether this element is processed or
    /// skipped.
    /// </summary>
    public RenderNodeAction OnElementBegin2D(ElementNode node)
    {
        return OnElementAction(node.ElementId);
    }

    public void OnElementEnd2D(ElementNode node)
    {
    }

    public RenderNodeAction OnFaceEdge2D(FaceEdgeNode node)
    {
        return RenderNodeAction.Proceed;
    }

    public RenderNodeAction OnFaceSilhouette2D(FaceSilhouetteNode node)
    {
        return RenderNodeAction.Proceed;
    }
}
