/*
 * Returns an ExporterInstance for a view, and the alias pins View to Revit's type.
 */
using View = Autodesk.Revit.DB.View;
using Autodesk.Revit.DB;

namespace DisperseElementsNew.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS.ExporterFactoryNS
{
    public interface IExporterFactory
    {
        ExporterInstance Get(View view);
    }
}
