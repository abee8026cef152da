/*
 * Plugs the shared ExporterInstance element handling into Revit's 2D export context. Element begin
 * calls are passed to the base class by element id, while face edge and silhouette nodes are
 * skipped.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS;

internal class Exporter2D : ExporterInstance, IExportContext2D
{
    public Exporter2D(Document doc, ElementFilter elementFilter) : base(doc, elementFilter) { }

    public RenderNodeAction OnElementBegin2D(ElementNode node) => OnElementAction(node.ElementId);
    public void OnElementEnd2D(ElementNode node) { }
    public RenderNodeAction OnFaceEdge2D(FaceEdgeNode node) => RenderNodeAction.Skip;
    public RenderNodeAction OnFaceSilhouette2D(FaceSilhouetteNode node) => RenderNodeAction.Skip;
}
