/*
 * Marks two Toposolids, picked by fixed element ids, through the IToposolidMarkStorage service
 * taken from the IoC container. All Mark calls happen inside one transaction.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidMarkStorageNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.TestCommandsNS;

[Transaction(TransactionMode.Manual)]
internal class SplitTopoTestExtCommand : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        var doc = commandData.Application.ActiveUIDocument.Document;

        var ids = new List<int>
        {
            3315205,
            3321502
        };

        var objs = ids
            .Select(s => new ElementId(s))
            .Select(doc.GetElement)
            .ToList();

        using var trans = new Transaction(doc);
        trans.Start("");
        foreach (var obj in objs)
        {
            // The service is resolved on every pass, and an element that is missing or not a
            // Toposolid reaches Mark as null through the as cast.
            IoCContainer.ResolveMain<IToposolidMarkStorage>().Mark(obj as Toposolid);
        }
        trans.Commit();
        return Result.Succeeded;
    }
}
