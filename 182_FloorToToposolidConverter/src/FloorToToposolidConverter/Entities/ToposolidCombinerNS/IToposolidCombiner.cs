using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FloorToToposolidConverter.Entities.ToposolidCombinerNS
{
    internal interface IToposolidCombiner
    {
        Toposolid Combine(IList<Toposolid> toposolids);
    }
}
