/*
 * Revit command that turns the selected detail curves into a point list, passes it to RentaVex to
 * build a curve loop, and draws the result as colored model curves with small circles marking each
 * input point. Execute takes the start point of every selected detail curve and then the end point
 * of the last one, so n curves give n+1 points. All drawing happens inside one transaction within
 * a transaction group. Each DrawCurve or DrawPoint call opens its own subtransaction, so these
 * methods must only run while that transaction is open. The toggle field persists across DrawCurve
 * calls and alternates the line color.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RentaVex
{
    /// <summary>
    /// Manual mode is required because Execute opens its own transaction group and transaction.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class ArcsByDetailLine : IExternalCommand
    {
        /// <summary>
        /// Set at the start of Execute; DrawCurve and DrawPoint both read it, so they depend on
        /// Execute having run first.
        /// </summary>
        Document? document;
        /// <summary>
        /// Starts true through the constructor and flips after each straight segment drawn.
        /// </summary>
        bool toggle;

        public ArcsByDetailLine() => toggle = true;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication? uiApp = commandData.Application;

            Curve? curve = null;

            document = uiApp.ActiveUIDocument.Document;
            var uiDoc = uiApp.Application;
            var uniDoc = uiApp.ActiveUIDocument;
            var view = document.ActiveView;

            var LineIds = uiApp.ActiveUIDocument.Selection.GetElementIds();

            var endPoints = new List<XYZ>();

            // Any element that is not a detail curve is skipped; curve keeps the last detail curve
            // processed.
            foreach (var Id in LineIds)
            {
                var element = document.GetElement(Id);

                bool isDetailLine = element is DetailCurve;

                if (!isDetailLine)
                    continue;

                curve = ((CurveElement)element).GeometryCurve;

                DetailCurve? dLine = element as DetailCurve;

                var p1 = curve.GetEndPoint(0);

                endPoints.Add(p1);

            }

            // With an empty selection or no detail curves, curve stays null and the command ends
            // before any transaction starts.
            if (curve == null)
                return Result.Cancelled;

            // Adds the end of the last processed curve, so three detail curves yield four points.
            XYZ? p2 = curve.GetEndPoint(1);

            endPoints.Add(p2);

            using TransactionGroup group = new TransactionGroup(document);

            RentaVex rentaVex = new RentaVex(20, 10);

            group.Start();
            using (var trans = new Transaction(document))
            {
                trans.Start("Show RadiusCurves");

                Stopwatch watcher = new Stopwatch();

                watcher.Start();

                var curveLoop = rentaVex.ToCurveLoop(endPoints, false);

                // The time is read right after ToCurveLoop returns, so it covers only that call.
                var eps = "Elapsed milliseconds: " + watcher.ElapsedMilliseconds;

                Helper.Save(eps);

                watcher.Stop();

                var polyline = "polyline has points" + endPoints.Count();

                Helper.Save(polyline);

                // A curve that fails to draw is logged and skipped, so the remaining curves are
                // still drawn.
                foreach (var curve2 in curveLoop)
                {
                    try
                    {
                        DrawCurve(curve2);
                    }
                    catch
                    {
                        Helper.Save("curve not draw");
                    }

                }

                for (int count = 0; count < endPoints.Count; count++)
                {
                    string texNo = count.ToString();

                    XYZ point = endPoints[count];

                    // Only every 15th interior point gets a label. With 40 points, indices 15 and
                    // 30 are labeled, while indices 0 and 39 never are.
                    string labl = (count == 0 || (count == (endPoints.Count - 1)))
                        ? ""
                        : ((count % 15 == 0)
                            ? texNo
                            : "");

                    DrawPoint(point, labl);
                }

                trans.Commit();

            }


            // Assimilate merges the group into a single undo step.
            group.Assimilate();

            return Result.Succeeded;
        }

        private void DrawCurve(Curve curve)
        {
            using var subTrans = new SubTransaction(document);
            subTrans.Start();

            ModelCurve line;


            OverrideGraphicSettings overrideSettings = new OverrideGraphicSettings();

            // The two colors alternate. Each segment takes the color current when it is drawn, and
            // the color changes only after a line.
            if (toggle)
                overrideSettings.SetProjectionLineColor(new Color(255, 127, 36));

            else
                overrideSettings.SetProjectionLineColor(new Color(50, 11, 125));

            overrideSettings.SetProjectionLineWeight(3);

            // For an arc, its start, middle and end points fix its plane. A line's points are
            // collinear, so the fixed point (10,10,10) is used as the third point instead.
            Plane geomPlane = Plane.CreateByThreePoints(
                curve.Evaluate(0, false),
                curve.Evaluate(0.5, false),
                curve is Line
                    ? new XYZ(10, 10, 10)
                    : curve.Evaluate(1, false)
                    );

            if (curve is Line)
                toggle = !toggle;

            SketchPlane sketchPlane = SketchPlane.Create(document, geomPlane);

            line = document.Create.NewModelCurve(curve, sketchPlane);

            document.ActiveView.SetElementOverrides(line.Id, overrideSettings);

            subTrans.Commit();
        }

        private void DrawPoint(XYZ point, string text = "", string color = "black")
        {
            // Create a new subtransaction for drawing
            using var subTrans = new SubTransaction(document);
            subTrans.Start();

            // Horizontal plane at the point's height, so the circle built on BasisX and BasisY
            // lies in it.
            var geomPlane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, point.Z));

            var sketchPlane = SketchPlane.Create(document, geomPlane);

            OverrideGraphicSettings overrideSettings = new OverrideGraphicSettings();



            // A color name not listed here leaves the override at its defaults.
            if (color == "red") overrideSettings.SetProjectionLineColor(new Color(255, 0, 0));
            if (color == "blue") overrideSettings.SetProjectionLineColor(new Color(50, 175, 255));
            if (color == "green") overrideSettings.SetProjectionLineColor(new Color(155, 255, 50));
            if (color == "white") overrideSettings.SetProjectionLineColor(new Color(255, 255, 255));
            if (color == "yellow") overrideSettings.SetProjectionLineColor(new Color(255, 255, 0));
            if (color == "black")
            {
                overrideSettings.SetProjectionLineColor(new Color(0, 0, 0));
                overrideSettings.SetProjectionLineWeight(1);
            }

            double radius = 0.2;

            // Blue points are drawn at twice the default radius, 0.4 instead of 0.2.
            if (color == "blue") radius = 0.4;

            // Создаем круг в качестве точки
            Arc pointCircle = Arc.Create(point, radius, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);

            ModelCurve modelLineCircle = document.Create.NewModelCurve(pointCircle, sketchPlane!);

            document.ActiveView.SetElementOverrides(modelLineCircle.Id, overrideSettings);

            TextNoteOptions textNoteOptions = new TextNoteOptions();

            textNoteOptions.TypeId = document.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);

            // An empty label skips the text note, so only the circle is drawn.
            if (!string.IsNullOrEmpty(text))
                TextNote.Create(document, document.ActiveView.Id, point, text, textNoteOptions);

            document.ActiveView.SetElementOverrides(modelLineCircle.Id, overrideSettings);

            subTrans.Commit();
        }

    }
}
