/*
 * Reads numbered tab-separated coordinate files from a fixed folder, turns each file's points into
 * a curve loop, and draws the result in the active Revit view as colored model curves, optionally
 * with circled and labeled points. Execute walks a number range, skips numbers missing from the
 * inclusion list, and calls the local DrawFromFile, which uses the local readFile and then
 * DrawCurve and DrawPoint. Each file gets its own transaction inside one transaction group, and
 * each drawn element gets its own sub-transaction. The toggle field is shared by every DrawCurve
 * call in a run, so curve colors keep alternating across files.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System;
using System.Globalization;
using System.Linq;
using Point2d = System.Tuple<double, double>;
using System.Collections.Generic;
using RentaVex.FailureProcesors;

namespace RentaVex
{
    /// <summary>
    /// Manual transaction mode means the command opens its own transaction group, transactions and
    /// sub-transactions.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class TestByDirPoints : IExternalCommand
    {
        private Document document;
        /// <summary>
        /// Flipped on every DrawCurve call and never reset during a run, so the first curve drawn
        /// gets the green or yellow pair and the next gets red or cyan.
        /// </summary>
        private bool toggle = true;
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            string pathToSourceDir = @"C:\skull_work\plitka\jskp\ROOFS\TEST1\";
            string fileName = "station";
            string extension = ".txt";
            bool isOnly = true;
            string only = @",1,2,3,4,5,6,7,9,10,11,12,13,14,15,16,278,279,280,281,282,283,285,286,287,288,289,290,292,293,295,296,297,298,299,303,304,305,306,307,308,309,310,311,312,314,315,316,317,320,321,322,323,339,340,341,342,343,344,345,346,347,365,366,367,368,369,370";
            bool drawCurve = true;
            bool drawTitlePoint = false;
            // With isOnly set, only numbers in this range that also appear in the only list are
            // processed.
            int numStart = 1, numEnd = 380;
            List<int> errList = new();
            int okCount = 0;
            int noFiles = 0;
            document = commandData.Application.ActiveUIDocument.Document;
            var app = commandData.Application.Application;
            var doc = commandData.Application.ActiveUIDocument;
            var view = this.document.ActiveView;
            List<string> errDecoderExceptions = new();
            // Collects every per-file transaction so Assimilate can merge them into a single undo
            // step at the end.
            using var trGroup = new TransactionGroup(document);
            trGroup.Start();
            int i;
            for (i = numStart; i <= numEnd; i++)
            {
                // Padding both sides with commas stops partial matches: 1 looks for ",1," and so
                // does not match inside ",10,", while 8 finds nothing and is skipped.
                if (isOnly && (only + ",").IndexOf("," + i + ",") == -1)
                    continue;
                // Stays -1 when DrawFromFile throws, so the error line written below shows -1
                // instead of a point count.
                int retVal = -1;
                string errMaxString = "";
                try
                {
                    retVal = DrawFromFile(i);
                    okCount += retVal;
                }
                catch (System.IO.FileNotFoundException fe)
                {
                    Helper.Save($"{pathToSourceDir}{fileName}{i}E404-{fe.StackTrace.First()}");
                    // A missing file ends the whole loop, so any later numbers are not attempted.
                    break;
                }
                catch (Exception e)
                {
                    errMaxString = $"Ошибка: {e.Message}, трассировка:{e.ToString()}";
                    // Identical message and trace texts are kept only once, while errList still
                    // records every failing number.
                    if (errDecoderExceptions.IndexOf(errMaxString) == -1)
                        errDecoderExceptions.Add(errMaxString);
                    errList.Add(i);
                    noFiles++;
                    Helper.Save(e.Message);
                    Helper.Save($"{pathToSourceDir}{fileName}{i}-Ошибка при рисовании смотри Secret-data-quanovio/Вставка дуг в Revit / Вставка точек + дуг v7.pdf-{retVal}");
                }

            }
            // i has run one past numEnd here, so the difference counts the loop indices, including
            // the skipped ones.
            Helper.Save($"End processing. {i - numStart} files, {okCount} points. Processed error. Count={noFiles}");
            string errShortString = isOnly ? "Attention! Titile turn off at " + only : "Include titile at ";
            errShortString += ": ";
            // Each failed number is appended with a leading ", ", so the list reads like ": , 5,
            // 9".
            errList.ForEach(e => { errShortString += $", {e}"; });
            Helper.Save(errShortString);
            errDecoderExceptions.ForEach(e => Helper.Save($"Что за ошибка {e}"));
            // Merges the committed per-file transactions into one; it runs only when the loop
            // finishes without throwing an unhandled exception.
            trGroup.Assimilate();
            return Result.Succeeded;

            List<XYZ> readFile(string path)
            {
                List<XYZ> arr = new();
                char delimeter = '\t';
                using (System.IO.StreamReader sr = new(path))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        string[] datas = line.Split(delimeter);
                        // A fixed "." decimal separator makes parsing independent of the machine
                        // culture.
                        NumberFormatInfo provider = new();
                        provider.NumberDecimalSeparator = ".";
                        try
                        {
                            // Only the first two tab fields are used and Z is always 0; lines with
                            // fewer fields or unparsable numbers throw here and are dropped by the
                            // empty catch.
                            XYZ xyz = new(Convert.ToDouble(datas[0], provider), Convert.ToDouble(datas[1], provider), 0);
                            arr.Add(xyz);
                        }
                        catch { }
                    }
                }
                return arr;
            }

            int DrawFromFile(int number)
            {
                List<XYZ> points = readFile(pathToSourceDir + fileName +
                                        number.ToString() + extension);
                RentaVex arc = new(2.5, 100);
                // The ToCurveLoop result is only iterated as curves below; the points list itself
                // is also reused for the labels and the return value.
                CurveLoop curves = arc.ToCurveLoop(points, false);

                using var traw = new Transaction(document);
                // Set on the transaction before it starts, ahead of any element creation.
                ErrorSwallower.Set(traw);
                traw.Start("DrawCurves");
                if (drawCurve)
                {
                    foreach (Curve curve in curves)
                    {
                        // points.First() throws on an empty list; that exception reaches the
                        // general catch in the loop, so the file number is added to errList.
                        DrawCurve(curve, points.First().Z);
                    }
                }
                if (drawTitlePoint)
                {
                    for (int i = 0; i < points.Count; i++)
                    {
                        string title = i.ToString();

                        if (i == 0)
                            DrawPoint(points[i], title + "/" + number, "blue"); else

                        if ((i % 10) == 1)
                            DrawPoint(points[i], title, "blue"); else
                        if (i == points.Count - 1)
                            DrawPoint(points[i], title, "blue");
                        else
                            DrawPoint(points[i],"", "blue");

                    }
                }
                traw.Commit();
                // The point count is added to okCount by the caller and becomes retVal.
                return points.Count;
            }
        }

        private void DrawCurve(Curve curve, double Z)
        {
            bool intoDrawing = toggle;
            using var gr = new SubTransaction(document);
            gr.Start();
            OverrideGraphicSettings ogs = new();
            toggle = !toggle;
            bool isLine = curve is Line;
            // Lines and arcs get separate colors, and each pair alternates with intoDrawing: true
            // gives green lines or yellow arcs, false gives red lines or cyan arcs.
            if (!intoDrawing)
                if (isLine)
                    ogs.SetProjectionLineColor( new Color(255, 0, 0) ); //R-Line
                else
                    ogs.SetProjectionLineColor(new Color(0, 255, 255));//C-Arc
            else
                if (isLine)
                    ogs.SetProjectionLineColor(new Color(0, 255, 0));//G-Line
                else
                    ogs.SetProjectionLineColor(new Color(255, 255, 0));//Y-Arc
            ogs.SetProjectionLineWeight(5);
            // A fresh sketch plane at Z = 0 is created for every curve, so curves lie on that
            // plane.
            Plane plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, 0));
            SketchPlane skplane = SketchPlane.Create(document, plane);
            ModelCurve modelCurve = document.Create.NewModelCurve(curve, skplane);
            document.ActiveView.SetElementOverrides(modelCurve.Id, ogs);
            gr.Commit();
        }

        private void DrawPoint(XYZ point, string text = "", string color = "black")
        {
            if (color == "none") return;
            // The sketch plane is raised to the point's Z so the circle lies in the point's own
            // horizontal plane.
            Plane plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, point.Z));
            SketchPlane skplane = SketchPlane.Create(document, plane);
            OverrideGraphicSettings ogs = new();
            // This default size stays for black, gray, yellow and any unrecognised color name,
            // which also keep the default line color.
            double radius = 0.1;

            if (color == "black")
                ogs.SetProjectionLineColor(new Color(0, 0, 0));
            if (color == "gray")
                ogs.SetProjectionLineColor(new Color(128, 128, 128));
            if (color == "red")
            {
                ogs.SetProjectionLineColor(new Color(255, 0, 0));
                radius = 0.5;
            }
            if (color == "blue")
            {
                ogs.SetProjectionLineColor(new Color(0, 0, 255));
                radius = 1.5;
            }
            if (color == "green")
            {
                ogs.SetProjectionLineColor(new Color(0, 255, 0));
                radius = 2.5;
            }
            if (color == "yellow")
            {
                ogs.SetProjectionLineColor(new Color(255, 255, 0));
            }
            ogs.SetProjectionLineWeight(5);
            using var gr = new SubTransaction(document);
            gr.Start();
            // A full circle from 0 to 2π around the point, with X and Y axes, so it lies flat in
            // the sketch plane.
            var c = Arc.Create(point, radius, 0, 2 * Math.PI, new XYZ(1, 0, 0), new XYZ(0, 1, 0));
            ModelCurve modelCurve = document.Create.NewModelCurve(c, skplane);
            document.ActiveView.SetElementOverrides(modelCurve.Id, ogs);

            // dn TextNote
            TextNoteOptions opts = new();
            opts.TypeId = document.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
            // Empty text creates no note, so unlabeled points show only their circle.
            if (!string.IsNullOrEmpty(text))
                TextNote.Create(document, document.ActiveView.Id, point, text, opts);

            gr.Commit();
        }
    }
}
