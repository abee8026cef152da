using System.Collections.Generic;
using Autodesk.Revit.DB;
using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS.RevitExporterNS;

namespace PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS
{
    /// <summary>
    /// The elements of the given categories that the view shows, as the host collector finds them.
    /// </summary>
    public class VisibilityDefiner : IVisibilityDefiner
    {
        private readonly IHostElementsCollector hostElementsCollector;

        public VisibilityDefiner(IHostElementsCollector hostElementsCollector)
        {
            this.hostElementsCollector = hostElementsCollector;
        }

        public IList<Reference> GetVisibleReferences(Document doc, ElementId viewId, IList<BuiltInCategory> categories)
        {
            var view = (Autodesk.Revit.DB.View)doc.GetElement(viewId);
            return hostElementsCollector.GetHostReferences(view, new ElementMulticategoryFilter(categories));
        }
    }
}
