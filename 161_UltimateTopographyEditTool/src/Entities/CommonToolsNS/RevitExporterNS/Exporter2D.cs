/*
 * Export context for 2D views. The shared base check on each element's id decides whether that
 * element is processed or skipped. Face edge and silhouette nodes are always skipped.
 */
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS
{
    internal class Exporter2D : ExporterInstance, IExportContext2D
    {
        public Exporter2D(Document doc, ElementFilter elementFilter) : base(doc, elementFilter) { }

        public RenderNodeAction OnElementBegin2D(ElementNode node)
        {
            return OnElementAction(node.ElementId);
        }

        public void OnElementEnd2D(ElementNode node) { }

        public RenderNodeAction OnFaceEdge2D(FaceEdgeNode node)
        {
            return RenderNodeAction.Skip;
        }

        public RenderNodeAction OnFaceSilhouette2D(FaceSilhouetteNode node)
        {
            return RenderNodeAction.Skip;
        }
    }
}
