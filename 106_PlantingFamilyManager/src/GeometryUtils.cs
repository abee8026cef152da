/*
 * Provides two Revit helpers that keep no state between calls. One builds a closed square outline
 * as a CurveLoop at the origin. The other checks whether a length in internal units survives
 * conversion to display units, rounding to a display accuracy, and conversion back.
 */
namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
    internal static class GeometryUtils
    {
        /// <summary>
        /// Builds a counter-clockwise square in the XY plane at z = 0, with one corner at the
        /// origin and side 3 * size; for example, size 2 gives corners (0,0), (6,0), (6,6) and
        /// (0,6). Each line ends where the next starts, which CurveLoop.Create needs for a closed
        /// loop.
        /// </summary>
        internal static Autodesk.Revit.DB.CurveLoop CreateSquareCurveLoop(Autodesk.Revit.DB.Document document, double size)
        {
            Autodesk.Revit.DB.CurveLoop result = null;
            Autodesk.Revit.DB.Curve item = Autodesk.Revit.DB.Line.CreateBound(Autodesk.Revit.DB.XYZ.Zero, new Autodesk.Revit.DB.XYZ(Autodesk.Revit.DB.XYZ.Zero.X + 3.0 * size, Autodesk.Revit.DB.XYZ.Zero.Y, Autodesk.Revit.DB.XYZ.Zero.Z));
            Autodesk.Revit.DB.Curve item2 = Autodesk.Revit.DB.Line.CreateBound(new Autodesk.Revit.DB.XYZ(Autodesk.Revit.DB.XYZ.Zero.X + 3.0 * size, Autodesk.Revit.DB.XYZ.Zero.Y, Autodesk.Revit.DB.XYZ.Zero.Z), new Autodesk.Revit.DB.XYZ(Autodesk.Revit.DB.XYZ.Zero.X + 3.0 * size, Autodesk.Revit.DB.XYZ.Zero.Y + 3.0 * size, Autodesk.Revit.DB.XYZ.Zero.Z));
            Autodesk.Revit.DB.Curve item3 = Autodesk.Revit.DB.Line.CreateBound(new Autodesk.Revit.DB.XYZ(Autodesk.Revit.DB.XYZ.Zero.X + 3.0 * size, Autodesk.Revit.DB.XYZ.Zero.Y + 3.0 * size, Autodesk.Revit.DB.XYZ.Zero.Z), new Autodesk.Revit.DB.XYZ(Autodesk.Revit.DB.XYZ.Zero.X, Autodesk.Revit.DB.XYZ.Zero.Y + 3.0 * size, Autodesk.Revit.DB.XYZ.Zero.Z));
            Autodesk.Revit.DB.Curve item4 = Autodesk.Revit.DB.Line.CreateBound(new Autodesk.Revit.DB.XYZ(Autodesk.Revit.DB.XYZ.Zero.X, Autodesk.Revit.DB.XYZ.Zero.Y + 3.0 * size, Autodesk.Revit.DB.XYZ.Zero.Z), Autodesk.Revit.DB.XYZ.Zero);
            global::System.Collections.Generic.List<Autodesk.Revit.DB.Curve> list = new global::System.Collections.Generic.List<Autodesk.Revit.DB.Curve>
            {
                item,
                item2,
                item3,
                item4
            };
            result = Autodesk.Revit.DB.CurveLoop.Create(list);
            return result;
        }

        /// <summary>
        /// Returns false for a null document or for any exception during conversion, so callers
        /// cannot tell a failure from a value that does not match.
        /// </summary>
        internal static bool IsRoundTripStable(double expected, double value, Autodesk.Revit.DB.Document document, double accuracy)
        {
            bool result;
            if (document == null)
            {
                result = false;
            }
            else
            {
                clOldConnector clConvert = new clOldConnector(document);
                try
                {
                    double num = clConvert.ConvertFromInternalUnits(document, value, InternalUnitType.Length);
                    Autodesk.Revit.DB.Units units = document.GetUnits();
                    double num2;
                    if (accuracy > 0.0)
                    {
                        num2 = accuracy;
                    }
                    else
                    {
                        Autodesk.Revit.DB.FormatOptions formatOptions = units.GetFormatOptions(Autodesk.Revit.DB.SpecTypeId.Length);
                        num2 = formatOptions.Accuracy;
                    }
                    double num3 = num;
                    // Snaps the display value to the nearest multiple of the accuracy; for
                    // example, 12.34 with accuracy 0.1 becomes 12.3. With no positive accuracy,
                    // the value goes back unrounded.
                    if (num2 > 0.0)
                    {
                        num3 = System.Math.Round(num / num2) * num2;
                    }
                    double num4 = clConvert.ConvertToInternalUnits(document, num3, InternalUnitType.Length);
                    // Compares the re-converted value with expected, not with value, within a
                    // fixed tolerance of 1E-06 in internal units.
                    result = (System.Math.Abs(num4 - expected) < 1E-06);
                }
                catch (System.Exception)
                {
                    result = false;
                }
            }
            return result;
        }
    }
