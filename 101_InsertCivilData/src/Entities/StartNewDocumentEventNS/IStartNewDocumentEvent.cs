/*
 * Contract with Init, Finish and a Raise method that takes tuples of a TopographySurface named
 * Topo and a TopoBorder list named Borders.
 */
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.TopoBordersSorterNS;
using System.Collections.Generic;

namespace InsertCivilData.Entities.StartNewDocumentEventNS
{
    using System.Collections.Generic;
    using Autodesk.Revit.DB.Architecture;

    internal interface IStartNewDocumentEvent
    {
        void Init();
        void Raise(IList<(TopographySurface Topo, IList<TopoBorder> Borders)> topoSets);
        void Finish();
    }
}
