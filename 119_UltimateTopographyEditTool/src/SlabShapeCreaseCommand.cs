/*
 * Manual-transaction test command that opens a fixed toposolid and enables its shape editor inside
 * a transaction. It then finds the first crease with two end points, computes their midpoint and
 * rolls everything back. Finally it shows whether the editor is enabled after the rollback.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

[Transaction(TransactionMode.Manual)]
internal sealed class SlabShapeCreaseCommand : IExternalCommand
{
    public SlabShapeCreaseCommand()
    {
    }

    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        Document document = commandData.Application.ActiveUIDocument.Document;

        // GetElement gives null for a missing id, and the as-cast gives null for any other element
        // type, so both cases report the same message.
        Toposolid sf = document.GetElement(new ElementId(3507)) as Toposolid;
        if (sf == null)
        {
            message = "The element is not a toposolid.";
            return Result.Failed;
        }

        SlabShapeEditor editor = sf.GetSlabShapeEditor();

        using (Transaction tr = new Transaction(document))
        {
            tr.Start("asdasds");

            if (!editor.IsEnabled)
            {
                editor.Enable();
                // Regenerate lets the newly enabled editor expose its creases before they are read
                // below.
                document.Regenerate();
            }

            // Takes the first crease with two end points; none found ends the command.
            SlabShapeCrease firstCrease = editor.SlabShapeCreases
                .Cast<SlabShapeCrease>()
                .Where(crease => crease.EndPoints.Count == 2)
                .FirstOrDefault();
            if (firstCrease == null)
            {
                tr.RollBack();
                message = "No crease with two end points.";
                return Result.Failed;
            }
            List<SlabShapeVertex> vertices = firstCrease
                .EndPoints
                .Cast<SlabShapeVertex>()
                .ToList();

            XYZ mod = ((XYZ)vertices[0].Position + (XYZ)vertices[1].Position) * 0.5;

            // Rolling back also undoes Enable, so the dialog below shows the state after the
            // rollback, not the enabled state set above.
            tr.RollBack();
        }

        bool test = editor.IsEnabled;

        TaskDialog.Show("Test", test.ToString());

        return Result.Succeeded;
    }
}
