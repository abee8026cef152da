using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS.RevitExporterNS.ExporterFactoryNS;

namespace PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS.RevitExporterNS
{
    /// <summary>
    /// Collects the elements that the view draws and the filter passes, by one custom export of the
    /// view (the schedule's own copy of the collector that 089 and 109 hold for their tools).
    /// </summary>
    public class RevitExporterHostElementCollector : IHostElementsCollector
    {
        private readonly IExporterFactory mExporterFactory;

        public RevitExporterHostElementCollector(IExporterFactory exporterFactory)
        {
            mExporterFactory = exporterFactory;
        }

        public IList<Reference> GetHostReferences(Autodesk.Revit.DB.View view, ElementFilter filter)
        {
            ExporterInstance exporterInstance = mExporterFactory.Get(view, filter);

            var customExporter = new CustomExporter(view.Document, exporterInstance);
            customExporter.Export(view);
            return exporterInstance.GetReferences().Distinct(new ReferenceComparer()).ToList();
        }
    }
}
