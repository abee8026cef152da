/*
 * Handles Revit's 2D export callbacks for any view that ExporterFactory finds is not a View3D;
 * whether to enter an element is left to the ExporterInstance base, while face edges and
 * silhouettes always proceed.
 */
using Autodesk.Revit.DB;
using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS.RevitExporterNS;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class FlatViewExporter : ExporterInstance, IExportContext2D
{
    public FlatViewExporter(Document document, ElementFilter filter) : base(document, filter)
    {
    }

    /// <summary>
    /// Whether to enter or skip the element comes from the base class's OnElementAction, keyed by
    /// element id.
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
