/*
 * Test command that creates a three-point TopographySurface in one transaction. It then asks
 * whether (1,1,0), one of the surface's own input vertices, is a boundary point and shows the
 * answer in a TaskDialog.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System.Collections.Generic;
namespace UltimateTopographyEditTool.TestCommandsNS
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class ContourStructureTestCommand : IExternalCommand
    {
        public ContourStructureTestCommand()
        {
        }
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var doc = commandData.Application.ActiveUIDocument.Document;
            using (var transaction = new Transaction(doc))
            {
                transaction.Start("Создать поверхность");
                var surface = TopographySurface.Create(doc, new List<XYZ>() { XYZ.Zero, new XYZ(1, 1, 0), XYZ.BasisY });
                transaction.Commit();

                // Queried after Commit, so the surface exists in the document when asked.
                var isBoundary = surface.IsBoundaryPoint(new XYZ(1, 1, 0));
                TaskDialog.Show("dsfasdf", isBoundary.ToString());
            }

            return Result.Succeeded;
        }
    }
}
