/*
 * Chooses an exporter by view kind: a 3D view gets a FilteredModelExporter and any other view a
 * ColorExportContext, both built on the view's document.
 */
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.RevitExporterNS;
using ColorAnalyseCommonSchemas.Entities.RevitExporterNS.ExporterFactoryNS;

internal sealed class ExporterFactory : IExporterFactory
{
    public ExporterFactory() { }

    public ExporterInstance Get(View view)
    {
        return view is View3D ? new FilteredModelExporter(view.Document, null) : new ColorExportContext(view.Document, null);
    }
}
