/*
 * Contract that splits topography through a UIApplication at a screen Point, given element ids to
 * cut and a flag for adding to a delete list. Autodesk.Revit.DB also defines a Point, so the alias
 * below picks the System.Drawing one.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Drawing;
using Point = System.Drawing.Point; // the screen point the clicker clicks at

namespace InsertCivilData.Entities.TopoExploderNS.TopoSplitterNS
{
    internal interface ITopoSplitter
    {
        void Split(UIApplication uiApp, Point topoPickPoint, IList<ElementId> idsToCut, bool isAddToDeleteList);
    }
}
