/*
 * Chooses an exporter that matches the kind of view, building it on the view's own document.
 */
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.RevitExporterNS;
using ColorAnalyseCommonSchemas.Entities.RevitExporterNS.ExporterFactoryNS;

internal sealed class ExporterFactory : IExporterFactory
{
    public ExporterInstance Get(View view)
    {
        // A View3D gets an ElementExportContext; every other view gets a RevitColorExporter; both
        // receive null as their second argument.
        if (view is View3D)
        {
            return new ElementExportContext(view.Document, null);
        }
        else
        {
            return new RevitColorExporter(view.Document, null);
        }
    }
}
