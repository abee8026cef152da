/*
 * Contract that groups a flat list of Revit Solids into lists of Solids.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace InsertCivilData.Entities.RoadExploderNS.SolidSorterNS
{
    internal interface ISolidSorter
    {
        IList<List<Solid>> Sort(IList<Solid> solids);
    }
}
