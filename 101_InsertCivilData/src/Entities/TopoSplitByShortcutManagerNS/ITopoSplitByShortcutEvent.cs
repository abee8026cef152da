/*
 * Contract with Init, ProceedNext and a Raise method that takes tuples of a TopographySurface
 * named topo and a TopoBorder list named borders.
 */
using Autodesk.Revit.DB.Architecture;
using InsertCivilData.Entities.TopoBordersSorterNS;
using System.Collections.Generic;

namespace InsertCivilData.Entities.TopoSplitByShortcutManagerNS
{
    using System.Collections.Generic;
    using Autodesk.Revit.DB.Architecture;

    internal interface ITopoSplitByShortcutEvent
    {
        void Init();
        void Raise(IList<(TopographySurface topo, IList<TopoBorder> borders)> topoSets);
        void ProceedNext();
    }

}
