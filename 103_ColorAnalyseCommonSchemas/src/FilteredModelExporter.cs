/*
 * An export context built on ExporterInstance with a document and an element filter, which lets
 * export continue past every point node.
 */
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.RevitExporterNS;

internal sealed class FilteredModelExporter : ExporterInstance, IModelExportContext
{
    public FilteredModelExporter(Document document, ElementFilter exportingElementCategoryFilter)
        : base(document, exportingElementCategoryFilter) { }

    public RenderNodeAction OnPoint(PointNode node) => RenderNodeAction.Proceed;
}
