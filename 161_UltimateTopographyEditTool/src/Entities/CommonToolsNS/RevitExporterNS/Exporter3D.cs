/*
 * Model export context that uses the shared base element handling and always skips point nodes.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS
{
    internal class Exporter3D : ExporterInstance, IModelExportContext
    {
        public Exporter3D(Document doc, ElementFilter elementFilter) : base(doc, elementFilter) {}

        public RenderNodeAction OnPoint(PointNode node)
        {
            return RenderNodeAction.Skip;
        }
    }
}
