/*
 * A two-dimensional export context whose element-begin callback hands the element's id to the
 * inherited OnElementAction, while face edges and silhouettes always proceed and element ends do
 * nothing.
 */
using Autodesk.Revit.DB;
using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS.RevitExporterNS;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class ElementExportContext : ExporterInstance, IExportContext2D
{
    public ElementExportContext(Document document, ElementFilter filter) : base(document, filter)
    {
    }

    public RenderNodeAction OnElementBegin2D(ElementNode node)
    {
        return OnElementAction(node.ElementId);
    }

    public void OnElementEnd2D(ElementNode node)
    {
    }

    public RenderNodeAction OnFaceEdge2D(FaceEdgeNode node)
    {
        // Edges and silhouettes are never filtered in this class; any skipping happens at element
        // level.
        return RenderNodeAction.Proceed;
    }

    public RenderNodeAction OnFaceSilhouette2D(FaceSilhouetteNode node)
    {
        return RenderNodeAction.Proceed;
    }
}
