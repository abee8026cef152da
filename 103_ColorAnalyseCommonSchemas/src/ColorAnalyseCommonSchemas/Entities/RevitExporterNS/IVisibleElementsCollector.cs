using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ColorAnalyseCommonSchemas.Entities.RevitExporterNS
{
    /// <summary>
    /// References to the elements a view shows.
    /// </summary>
    public interface IVisibleElementsCollector
    {
        IList<Reference> GetVisibleReferences(View view);
    }
}
