/*
 * Creates a three-point TopographySurface in a committed transaction, then asks whether (10, 10,
 * 5) is a boundary point and shows the true/false answer in a dialog.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Tests.ResultsViewNS;
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CommandTreeNS;

namespace UltimateTopographyEditTool.TestCommandsNS;

[Transaction(TransactionMode.Manual)]
public class ContourStructureTestCommand: IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        var doc = commandData.Application.ActiveUIDocument.Document;

        using var trans = new Transaction(doc);
        trans.Start("");

        var topo = TopographySurface.Create(doc, new List<XYZ> { 
            XYZ.Zero,
            new(10, 10, 5),
            XYZ.BasisY,
        });
        trans.Commit();

        // The query runs after the commit, on one of the three input points.
        var result = topo.IsBoundaryPoint(new XYZ(10, 10, 5));
        TaskDialog.Show("", result.ToString());

        return Result.Succeeded;
    }

}
