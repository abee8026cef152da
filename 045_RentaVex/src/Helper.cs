/*
 * Static helpers shared across the add-in: a line logger and a point marker. Save writes to a
 * fixed text file; its first call in a process overwrites the file, and later calls append.
 * _DrawPoint draws a circle and an optional label in the document held by the static field, so a
 * caller must set that field first and have a Transaction open.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.UI;

using System.IO;


namespace RentaVex
{
    internal static class Helper
    {
        /// <summary>
        /// Stays true only until the first Save, so the file is cleared once per process and then
        /// grows line by line.
        /// </summary>
        static bool newFile = true;

        /// <summary>
        /// Must be assigned by the caller before _DrawPoint runs; the helper has no other way to
        /// reach the model.
        /// </summary>
        public static Document document;

        public static void Save(string line)
        {
            string path = @"d:\RentaVex.txt";

            // The second argument is the append flag: false on the first call truncates the file,
            // and true afterwards adds to it. Each call opens and closes the file for one line.
            using (StreamWriter sw = new StreamWriter(path, !newFile, System.Text.Encoding.Default))
                sw.WriteLine(line);

            newFile = false;
        }

        /// <summary>
        /// Draws the same marker as DrawPoint in ArcsByFilePoints, but against the static document.
        /// "black" returns early, and the SubTransaction fails unless a Transaction is already
        /// started on that document.
        /// </summary>
        public static void _DrawPoint(XYZ point, string text = "", string color = "black")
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

            plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, point.Z));
            sketchPlane = SketchPlane.Create(document, plane);

            ogset = new OverrideGraphicSettings();
            // Radius 0.4 feet by default, or 0.7 for red, blue and green. An unlisted color sets
            // no line color, so only the weight of 6 applies.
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
            // A circle of radius pointR centered on the point, on a sketch plane at the point's Z,
            // with X and Y as its axes.
            arc = Arc.Create(p1, pointR, startAngle, endAngle, p3, p5);
            modelCurve = document.Create.NewModelCurve(arc, sketchPlane);

            document.ActiveView.SetElementOverrides(modelCurve.Id, ogset);

            textNoteOptions = new TextNoteOptions();
            textNoteOptions.TypeId = document.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
            // The label is placed at the point itself; an empty text creates no note.
            if (!string.IsNullOrEmpty(text))
                textNote = TextNote.Create(document, document.ActiveView.Id, point, text, textNoteOptions);

            trans.Commit();
        }
    }
}
