/*
 * Revit export context built on ExporterInstance from a document and filter; OnPoint lets every
 * point node proceed.
 */
using AlignToSurface.Entities.RevitExporterNS;
using Autodesk.Revit.DB;

internal sealed class ModelExportContext : ExporterInstance, IModelExportContext, IExportContextBase, IExportContext
{
    public ModelExportContext(Document document, ElementFilter filter) : base(document, filter)
    {
    }

    public RenderNodeAction OnPoint(PointNode node)
    {
        return RenderNodeAction.Proceed;
    }
}
