/*
 * Uses the shared ExporterInstance handling as a Revit model export context and skips every point
 * node.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS;

internal class Exporter3D : ExporterInstance, IModelExportContext
{
    public Exporter3D(Document doc, ElementFilter elementFilter) : base(doc, elementFilter) { }

    public RenderNodeAction OnPoint(PointNode node) => RenderNodeAction.Skip;
}
