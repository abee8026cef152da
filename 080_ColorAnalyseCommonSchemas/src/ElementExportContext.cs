/*
 * The document and filter go to the ExporterInstance base. OnPoint returns Proceed, so point nodes
 * never stop the export.
 */
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.RevitExporterNS;

internal sealed class ElementExportContext : ExporterInstance, IModelExportContext
{
    public ElementExportContext(Document document, ElementFilter filter) : base(document, filter)
    {
    }

    public RenderNodeAction OnPoint(PointNode node)
    {
        return RenderNodeAction.Proceed;
    }
}
