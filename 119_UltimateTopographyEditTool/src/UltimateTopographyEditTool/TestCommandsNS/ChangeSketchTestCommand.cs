/*
 * Revit command that replaces the curve elements of one fixed Toposolid's sketch with a unit
 * square. It reads the existing curve elements and builds the four new lines first. It then opens
 * a SketchEditScope on the sketch, and inside it a transaction that deletes the old elements
 * before adding the new ones. The transaction commits before the scope commits with
 * EmptyFailurePreprocessor, and any exception is shown in a TaskDialog while the command still
 * reports Succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common;

namespace UltimateTopographyEditTool.TestCommandsNS
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class ChangeSketchTestCommand : IExternalCommand
    {
        public ChangeSketchTestCommand()
        {

        }
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                var document = commandData.Application.ActiveUIDocument.Document;
                // The element id is fixed in code; if that element is absent or not a Toposolid,
                // the cast yields null and the next line throws into the catch below.
                var toposolid = document.GetElement(new ElementId(349776)) as Toposolid;
                var sketch = document.GetElement(toposolid.SketchId) as Sketch;

                // Collected before the edit scope opens, so the list holds only the original
                // elements and not the square added later.
                var currentCurveElements = sketch.GetAllElements().Select(i => document.GetElement(i)).OfType<CurveElement>().ToList();
                var curvesToCreate = CreateSquareCurves();

                using (var sketchEdit = new SketchEditScope(document, "sadasd"))
                {
                    sketchEdit.Start(sketch.Id);
                    using (var transaction = new Transaction(document, "asda"))
                    {
                        transaction.Start();
                        DeleteCurves(document, currentCurveElements);
                        AddCurves(sketch, curvesToCreate);
                        transaction.Commit();
                    }
                    sketchEdit.Commit(new EmptyFailurePreprocessor());
                }
            }
            catch (Exception e)
            {
                new TaskDialog("Бляда") { MainInstruction = e.Message, MainContent = e.StackTrace }.Show();
            }


            return Result.Succeeded;
        }
        private IList<Curve> CreateSquareCurves()
        {
            var points = new List<XYZ>() {
                XYZ.Zero,
                XYZ.BasisX,
                new XYZ(1, 1, 0),
                XYZ.BasisY,
            };

            var curves = new List<Curve>();
            for (int i = 0; i < points.Count; i++)
            {
                // Wraps the last index to 0 so the square closes; the fourth line runs from
                // (0,1,0) back to (0,0,0).
                var next = i == points.Count - 1 ? 0 : i + 1;
                curves.Add(Line.CreateBound(points[i], points[next]));
            }
            return curves;
        }
        private void DeleteCurves(Document document, IList<CurveElement> curvesToDelete)
        {
            // Document.Delete is only called when there is at least one element to remove.
            if (curvesToDelete.Any())
            {
                document.Delete(curvesToDelete.Select(i => i.Id).ToList());
            }
        }
        private void AddCurves(Sketch sketch, IList<Curve> curvesToAdd)
        {
            var plane = sketch.SketchPlane;
            foreach (var curve in curvesToAdd)
            {
                // Each line is placed on the sketch's own SketchPlane while the edit scope is
                // active.
                sketch.Document.Create.NewModelCurve(curve, plane);
            }
        }
    }
}
