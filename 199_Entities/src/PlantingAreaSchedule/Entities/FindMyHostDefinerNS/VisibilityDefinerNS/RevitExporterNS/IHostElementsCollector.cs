/*
 * Declares one call that returns a list of references from a view for a given element filter.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS.RevitExporterNS
{
    public interface IHostElementsCollector
    {
        IList<Reference> GetHostReferences(Autodesk.Revit.DB.View view, ElementFilter filter);
    }
}
