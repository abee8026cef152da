/*
 * Picks the exporter for a view. Both kinds read the view's document through the shared host
 * element filter; a 3D view gets an IgnorePointExporter and every other view a
 * HostElementExporter.
 */
using View = Autodesk.Revit.DB.View;
using DisperseElementsNew.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS;
using DisperseElementsNew.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS.ExporterFactoryNS;
using Autodesk.Revit.DB;
using static DisperseElementsNew.Common.Data;

namespace DisperseElementsNew.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS; // 103_ColorAnalyseCommonSchemas holds another global ExporterFactory

internal sealed class ExporterFactory : IExporterFactory
{
    public ExporterFactory()
    {
    }

    public ExporterInstance Get(View view)
    {
        ElementFilter filter = HostElementFilter;
        ExporterInstance exporter;
        // Only View3D and its subclasses take the IgnorePointExporter branch.
        if (!(view is View3D))
        {
            exporter = new HostElementExporter(view.Document, filter);
        }
        else
        {
            exporter = new IgnorePointExporter(view.Document, filter);
        }
        ExporterInstance result = exporter;
        return result;
    }
}
