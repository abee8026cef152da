/*
 * Reads 2D points from a semicolon-separated text file, hands them to a RentaVex object to get a
 * CurveLoop, and draws the result in the active Revit document. Each curve becomes a colored model
 * curve and each point a small grey circle, some with an index label. Execute stores the active
 * document in a field first, because DrawCurve and DrawPoint both work on it. Both helpers open
 * their own SubTransaction, so they only work inside the Transaction that Execute starts. The
 * toggle field carries state between DrawCurve calls so that consecutive curves alternate colors.
 */
using System.Globalization;

using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

using System;
using System.Collections.Generic;
using System.IO;


namespace RentaVex
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    internal class ArcsByFilePoints : IExternalCommand
    {
        /// <summary>
        /// Set by Execute before any drawing. DrawCurve and DrawPoint create elements in it and
        /// override graphics in its active view, so neither can run before Execute assigns it.
        /// </summary>
        private Document document;
        /// <summary>
        /// Flips on every DrawCurve call so that successive curves alternate between two color
        /// pairs. It starts true, so the first curve drawn takes the first pair.
        /// </summary>
        private bool toggle;


        public ArcsByFilePoints()
        {
            toggle = true;
        }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiApp;
            Application app;
            UIDocument uiDoc;
            View view;

            string path;
            List<XYZ> points;
            string line;
            char d;
            string[] values;
            System.Globalization.NumberFormatInfo provider;
            XYZ p;


            uiApp = commandData.Application;
            document = uiApp.ActiveUIDocument.Document;
            app = uiApp.Application;
            uiDoc = uiApp.ActiveUIDocument;
            view = document.ActiveView;


            path = @"d:\points.pnt";

            points = new List<XYZ>();

            // Each line is split on semicolons, and only the first two fields are read, as X and
            // Y. Z is always 0, so all points lie in the plane used by DrawCurve.
            d = ';';
            using (StreamReader sr = new StreamReader(path))
            {
                while ((line = sr.ReadLine()) != null)
                {
                    values = line.Split(d);

                    // Fixing the decimal separator to a period makes "1.5;2.25" read as (1.5,
                    // 2.25, 0) whatever the machine's regional settings are.
                    provider = new NumberFormatInfo();
                    provider.NumberDecimalSeparator = ".";

                    // A line with fewer than two fields, or a field that is not a number, throws
                    // here. The empty catch then drops that line, so blank or header lines are
                    // skipped without notice.
                    try
                    {
                        p = new XYZ(Convert.ToDouble(values[0], provider), Convert.ToDouble(values[1], provider), 0);

                        points.Add(p);
                    }
                    catch { }
                }
            }

            // The parsed points, in file order, go to a RentaVex built with 12 and 10. The curves
            // of the loop it returns are what gets drawn below.
            RentaVex rentaVex = new RentaVex(12, 10);
            CurveLoop lines = rentaVex.ToCurveLoop(points, false);


            // The group wraps the drawing transaction, and Assimilate merges it into a single undo
            // step.
            using (TransactionGroup transGroup = new TransactionGroup(document))
            {
                transGroup.Start();

                using (Transaction transLines = new Transaction(document))
                {
                    transLines.Start("PolyLine");

                    // Curves are drawn in loop order, and that order decides which color each one
                    // gets in DrawCurve.
                    foreach (Curve line0 in lines) DrawCurve(line0);

                    for (int i = 0; i < points.Count; i++)
                    {
                        string nN;
                        nN = i.ToString();

                        XYZ point = points[i];
                        string pointText;
                        // Only indices 0, 1 and multiples of 15 get a label. With 40 points, the
                        // labels are 0, 1, 15 and 30, and the other circles have no text.
                        pointText = ((i == 0) || (i == 1))
                            ? nN
                            : ((i % 15 == 0))
                            ? nN
                            : "";

                        // Grey passes the early return in DrawPoint, so every point gets a circle.
                        DrawPoint(point, pointText, "grey");
                    }

                    transLines.Commit();
                }

                transGroup.Assimilate();
            }


            return Result.Succeeded;
        }
        /// <summary>
        /// Adds the curve as a model curve on a new sketch plane through the origin with normal Z.
        /// It runs in its own sub-transaction, so it needs the Transaction opened in Execute. The
        /// curve has to lie in that plane for NewModelCurve to accept it.
        /// </summary>
        private void DrawCurve(Curve curve)
        {
            SubTransaction trans = new SubTransaction(document);

            OverrideGraphicSettings ogset;
            Plane plane;
            SketchPlane sketchPlane;

            ModelCurve modelCurve;


            trans.Start();
            ogset = new OverrideGraphicSettings();
            // Lines alternate between RGB (0,255,0) and (255,0,0), and other curves, such as arcs,
            // between (128,128,0) and (0,128,128).
            if (toggle)
            {
                toggle = false;
                if (curve is Line)
                    ogset.SetProjectionLineColor(new Autodesk.Revit.DB.Color(0, 255, 0));
                else
                    ogset.SetProjectionLineColor(new Autodesk.Revit.DB.Color(128, 128, 0));
            }
            else
            {
                toggle = true;
                if (curve is Line)
                    ogset.SetProjectionLineColor(new Autodesk.Revit.DB.Color(255, 0, 0));
                else
                    ogset.SetProjectionLineColor(new Autodesk.Revit.DB.Color(0, 128, 128));
            }
            ogset.SetProjectionLineWeight(2);

            plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, 0));
            sketchPlane = SketchPlane.Create(document, plane);
            modelCurve = document.Create.NewModelCurve(curve, sketchPlane);

            // The override is set only on the active view, so other views show the curve without
            // these colors.
            document.ActiveView.SetElementOverrides(modelCurve.Id, ogset);

            trans.Commit();
        }
        /// <summary>
        /// Marks a point with a circle and an optional text note in the active view. The color
        /// "black" returns before anything is created, and it needs an open Transaction for its
        /// sub-transaction.
        /// </summary>
        private void DrawPoint(XYZ point, string text = "", string color = "black")
        {
            bool startColor;

            startColor = (color == "black");
            if (startColor) return;

            SubTransaction trans = new SubTransaction(document);
            Plane plane;
            SketchPlane sketchPlane;

            OverrideGraphicSettings ogset;
            double pointR, startAngle, endAngle;
            XYZ p1, p3, p5;
            Arc arc;
            ModelCurve modelCurve;
            TextNoteOptions textNoteOptions;
            TextNote textNote;


            trans.Start();

            // The plane passes through the point's Z so that the circle lies in it.
            plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, point.Z));
            sketchPlane = SketchPlane.Create(document, plane);

            ogset = new OverrideGraphicSettings();
            // The default radius is 0.4 in Revit internal units (feet); red, blue and green raise
            // it to 0.7. A color not listed leaves the line color unset, and only the weight
            // override applies.
            pointR = 0.4;
            if (color == "black")
                ogset.SetProjectionLineColor(new Color(0, 0, 0));
            if (color == "red")
            {
                pointR = 0.7;

                ogset.SetProjectionLineColor(new Color(255, 0, 0));
            }
            if (color == "blue")
            {
                pointR = 0.7;

                ogset.SetProjectionLineColor(new Color(0, 0, 255));
            }
            if (color == "green")
            {
                pointR = 0.7;

                ogset.SetProjectionLineColor(new Color(0, 255, 0));
            }
            if (color == "yellow")
                ogset.SetProjectionLineColor(new Color(255, 255, 0));
            if (color == "grey")
                ogset.SetProjectionLineColor(new Color(230, 230, 230));

            ogset.SetProjectionLineWeight(6);

            startAngle = 0;
            endAngle = 3.14 * 2;
            p1 = point;
            p3 = new XYZ(1, 0, 0);
            p5 = new XYZ(0, 1, 0);
            // Centered on the point with the X and Y axes as its reference directions, sweeping
            // from 0 to 3.14 * 2 radians.
            arc = Arc.Create(p1, pointR, startAngle, endAngle, p3, p5);
            modelCurve = document.Create.NewModelCurve(arc, sketchPlane);

            document.ActiveView.SetElementOverrides(modelCurve.Id, ogset);

            textNoteOptions = new TextNoteOptions();
            textNoteOptions.TypeId = document.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
            // The label is placed at the circle's center, and an empty text creates no note.
            if (!string.IsNullOrEmpty(text))
                textNote = TextNote.Create(document, document.ActiveView.Id, point, text, textNoteOptions);

            trans.Commit();
        }
    }
}
