/*
 * Contract that works on a Document and pairs of a TopographySurface with its TopoBorder list. It
 * makes a new view active, isolates topo element ids, turns border Lines into detail-line element
 * ids and hands back one ElementId.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.TopoBordersSorterNS;
using System.Collections.Generic;

namespace InsertCivilData.Entities.SplitViewManagerNS
{
    internal interface ISplitViewManager
    {
        void Create(Document doc, IList<(TopographySurface Topo, IList<TopoBorder> Borders)> topoSets);
        void SetActiveNewView();
        void IsolateTopoAndBorders(List<ElementId> topo);
        IList<ElementId> CreateDetailLines(IList<Line> borderLines);
        /// <summary>
        /// The UIDocument reaches the manager only through this setter.
        /// </summary>
        void SetUIDocumnet(UIDocument uiDoc);
        ElementId GetElementId();
    }
}
