/*
 * Static helpers: a Unix-seconds timestamp string taken once at type initialisation, a rounding
 * step read from the document's length format accuracy, number parsing that accepts either decimal
 * mark, and rounding to that step.
 */
using Autodesk.Revit.DB;
using System;
using System.Globalization;
using System.Windows;

namespace ML
{
    public static class Helper
    {
        public static string time = ((int)((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds)).ToString();

        public static double accuracy = 1;
        public static void extractAccuracy(Document doc)
        {
            accuracy = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).Accuracy;
        }
        public static double toDouble(object variable)
        {
            char separator = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
            string s = variable.ToString();
            s = s.Replace(',', separator);
            s = s.Replace('.', separator);
            double result = Convert.ToDouble(s);
            return result;
        }
        public static double round(double val)
        {
            // With an accuracy of 0.5, a value of 2.3 gives 4.6, which rounds to 5, so the result
            // is 2.5. Math.Round uses banker's rounding, so 2.25 gives 4.5, which rounds to 4, so
            // the result is 2.0.
            double result = Math.Round(val / accuracy, 0) * accuracy;
            return result;
        }
    }
}
