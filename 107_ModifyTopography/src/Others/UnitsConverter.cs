/*
 * Turns a length into display text in the document's length units, rounded to the accuracy of the
 * length format, by passing it to clOldConnector.ChangeTextToExternalUnitFormat.
 */
using System;
using Autodesk.Revit.DB;

namespace ModifyTopography.Others
{
    internal static class UnitsConverter
    {
        public static string Formating(Document doc, double value)
        {
            var clOldConnector = new clOldConnector(doc);
            var accuracy = ConnectorAdvanced.CAStatic.GetFormatOptionsAccuracyForLength(doc, doc.GetUnits());
            // Snaps the value to the nearest multiple of the accuracy: 1.237 with accuracy 0.01
            // gives Math.Round(123.7) = 124, so 1.24.
            var rounded = Math.Round(value / accuracy) * accuracy;
            // ToString follows the current culture, so a comma decimal separator is replaced by a
            // dot before the text is passed on.
            var result = clOldConnector.ChangeTextToExternalUnitFormat(rounded.ToString().Replace(",", "."), doc.GetUnits(), InternalUnitType.Length);
            return result;
        }

        public static string FormatingWithConvert(Document doc, double valueInFeets)
        {
            var clOldConnector = new clOldConnector(doc);
            var converted = clOldConnector.ConvertFromInternalUnits(doc, valueInFeets, InternalUnitType.Length);
            var accuracy = ConnectorAdvanced.CAStatic.GetFormatOptionsAccuracyForLength(doc, doc.GetUnits());
            var rounded = Math.Round(valueInFeets / accuracy) * accuracy;
            var result = clOldConnector.ChangeTextToExternalUnitFormat(converted.ToString().Replace(",", "."), doc.GetUnits(), InternalUnitType.Length);
            return result;
        }
    }
}
