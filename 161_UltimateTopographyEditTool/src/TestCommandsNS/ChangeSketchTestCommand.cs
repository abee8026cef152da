/*
 * Replaces the boundary sketch of one Toposolid, found by a fixed element id, with a closed loop
 * of four lines. It first collects the sketch's current curve elements and builds the new curves.
 * It then opens a SketchEditScope on the sketch and, inside a transaction, deletes the old curves
 * and draws model curves on the sketch plane. The transaction is committed before the scope. Any
 * exception is shown in a dialog, and the command still returns Succeeded;
 * EmptyFailurePreprocessor answers Continue to every failure set.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;

namespace UltimateTopographyEditTool.TestCommandsNS;

[Transaction(TransactionMode.Manual)]
public class ChangeSketchTestCommand : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        try
        {
            var doc = commandData.Application.ActiveUIDocument.Document;

            var topo = doc.GetElement(new ElementId(3396719)) as Toposolid;
            var sketchId = topo.SketchId;
            var sketch = doc.GetElement(sketchId) as Sketch;
            // Curve elements are read before the edit scope starts, so the list holds the boundary
            // as it was when the command began.
            var curveElements = sketch
                .GetAllElements()
                .Select(s => doc.GetElement(s))
                .OfType<CurveElement>()
                .ToList();
            var newCurves = GetCurves();
            // Sketch changes must be made in a transaction nested inside a started edit scope,
            // which is why the scope starts first and commits last.
            using var sketchEditScope = new SketchEditScope(doc, "");
            sketchEditScope.Start(sketch.Id);
            using (var trans = new Transaction(doc, ""))
            {
                trans.Start();
                DeleteCurrentCurves(doc, curveElements);
                CreateNewCurves(sketch, newCurves);
                trans.Commit();
            }

            sketchEditScope.Commit(new EmptyFailurePreprocessor());
        }
        catch (Exception e)
        {
            new TaskDialog("")
            {
                MainInstruction = e.Message,
                MainContent = e.StackTrace
            }.Show();
        }
        return Result.Succeeded;
    }

    private IList<Curve> GetCurves()
    {
        var points = new List<XYZ>
        {
            XYZ.Zero,
            XYZ.BasisX,
            new XYZ(10, 10, 5),
            XYZ.BasisY,
        };
        var curves = new List<Curve>();
        for (int j = 0; j < points.Count; j++)
        {
            // The last point wraps to index 0, so four points give four lines: origin → (1,0,0) →
            // (10,10,5) → (0,1,0) → origin, closing the loop.
            var nextIndex = j == points.Count - 1 ? 0 : j + 1;
            curves.Add(Line.CreateBound(points[j], points[nextIndex]));
        }
        return curves;
    }

    private void DeleteCurrentCurves(Document doc, IList<CurveElement> sketchCurveElements)
    {
        // The Any check skips the Delete call when the sketch has no curve elements.
        if (sketchCurveElements.Any())
            doc.Delete(sketchCurveElements.Select(s => s.Id).ToList());
    }

    private void CreateNewCurves(Sketch sketch, IList<Curve> curves)
    {
        var plane = sketch.SketchPlane;
        foreach (var curve in curves)
        {
            sketch.Document.Create.NewModelCurve(curve, plane);
        }
    }
}

public class EmptyFailurePreprocessor : IFailuresPreprocessor
{
    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
        return FailureProcessingResult.Continue;
    }
}
