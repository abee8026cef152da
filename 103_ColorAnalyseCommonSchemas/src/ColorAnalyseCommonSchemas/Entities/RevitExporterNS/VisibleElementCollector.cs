/*
 * Lists the distinct element references visible in a view. It runs Revit's CustomExporter over the
 * view with an export context that the injected factory builds for that view, then removes
 * repeated references.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.RevitExporterNS.ExporterFactoryNS;

namespace ColorAnalyseCommonSchemas.Entities.RevitExporterNS
{
    public class VisibleElementCollector : IVisibleElementsCollector
    {
        private readonly IExporterFactory exporterFactory;
        public VisibleElementCollector(IExporterFactory exporterFactory)
        {
            this.exporterFactory = exporterFactory;
        }

        public IList<Reference> GetVisibleReferences(View view)
        {
            try
            {
                ExporterInstance exportContext = exporterFactory.Get(view);
                var customExporter = new CustomExporter(view.Document, exportContext);
                customExporter.Export(view);

                // Repeated visits of the same element or linked element are collapsed with
                // ReferenceComparer.
                return exportContext.GetReferences()
                    .Distinct(new ReferenceComparer()).ToList();
            }
            catch
            {
                // Any failure while building the context or exporting yields an empty list instead
                // of an exception.
                return new List<Reference>();
            }
        }
    }
}
