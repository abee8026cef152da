/*
 * Collects host element references from a view. A factory picks the ExporterInstance for the view,
 * CustomExporter runs it over the view, and the collected references are deduplicated with
 * ReferenceComparer.
 */
using View = Autodesk.Revit.DB.View;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using DisperseElementsNew.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS.ExporterFactoryNS;

namespace DisperseElementsNew.FindMyHostManagerNS.HostElementsCollectorNS.ExportHostElementCollectorNS
{
    public class RevitExporterHostElementCollector : HostElementCollector
    {
        private readonly IExporterFactory _exporterFactory;

        public RevitExporterHostElementCollector()
        {
            _exporterFactory = new ExporterFactory();
        }

        public IList<Reference> GetHostReferences(View view)
        {
            var exporter = GetExporter(view);
            // Export drives the exporter's callbacks before it returns, so the references are
            // ready on the next line.
            new CustomExporter(view.Document, exporter).Export(view);
            var references = exporter.GetReferences().Distinct(new ReferenceComparer()).ToList();
            return references;
        }

        private ExporterInstance GetExporter(View view)
        {
            var exporter = _exporterFactory.Get(view);
            return exporter;
        }
    }
}
