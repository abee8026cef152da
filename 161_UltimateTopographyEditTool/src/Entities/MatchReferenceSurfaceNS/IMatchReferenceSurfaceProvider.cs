/*
 * Declares a tool entry point seeded with initial ElementIds that returns success and create
 * flags, plus a GetPoints call whose bool argument selects cloning.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.MatchReferenceSurfaceNS
{
    interface IMatchReferenceSurfaceProvider
    {
        (bool success, bool create) Start(UIApplication uiApp, IList<ElementId> initialIds);
        IList<ITopoPoint> GetPoints(bool clone);
    }
}
