/*
 * Converts per-plant area values into display strings or densities, and lists the placing methods
 * for selection. The list helpers apply their single-value counterparts to the input in order. One
 * path formats through the document's unit settings. The other multiplies by 10.76391041671 and
 * rounds to one significant digit using decimal arithmetic.
 */
using Autodesk.Revit.DB;
using MultiLan;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using System;
using System.Collections.Generic;
using System.Globalization;
using PlacingMethod = DisperseElementsNew.Common.PlacingMethod;
using GroupNameLogicType = DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses.GroupNameLogicType;

namespace PlantingFamilyManager.Main
{
    public static class PlantingMixBL
    {
        /// <summary>
        /// The output keeps the input's order and length, and a new connector is built for each
        /// value.
        /// </summary>
        internal static List<string> FormatValues(Document doc, List<double> valsPerPlant)
        {
            List<string> returnValues = new List<string>();

            foreach (var val in valsPerPlant)
            {
                returnValues.Add(FormatValue(doc, val));
            }
            return returnValues;
        }

        /// <summary>
        /// Formats the value as an area against the document's current units, passing 0.01 to the
        /// connector unchanged.
        /// </summary>
        internal static string FormatValue(Document doc, double valPerPlant)
        {
            var oldConnector = new clOldConnector(doc);

            var returnValue = oldConnector.Format(doc.GetUnits(), InternalUnitType.Area, valPerPlant, 0.01);

            return returnValue;
        }

        internal static List<string> ToSquareFeetTexts(List<double> valsPerPlant)
        {
            List<string> returnValues = new List<string>();

            foreach (var val in valsPerPlant)
            {
                returnValues.Add(ToSquareFeetText(val));
            }
            return returnValues;
        }

        internal static string ToSquareFeetText(double valPerPlant)
        {
            // 10.76391041671 is the number of square feet in a square metre. Trace for 2: 2
            // becomes 21.528, Log10 gives 1.33, which floors to 1, so num is 10 and Round(2.1528)
            // is 2, giving 20. Decimal Round sends ties to the even digit, so 25 gives 20.
            var value = valPerPlant * 10.76391041671;

            var fixNumber = Math.Floor(Math.Log10(value));

            double num = Math.Pow(10, fixNumber);

            double roundedToFixNumber;

            // Zero gives a Log10 of negative infinity, Pow returns 0, and the raw value passes
            // through. A negative input yields NaN, which skips this branch and makes the decimal
            // cast throw OverflowException.
            if (num <= 0)
            {
                roundedToFixNumber = value;
            }
            else
            {
                roundedToFixNumber = (double)(Math.Round((decimal)value / (decimal)num) * (decimal)num);
            }

            var returnValue = roundedToFixNumber.ToString(CultureInfo.InvariantCulture) + " rstms^-2";

            return returnValue;
        }

        /// <summary>
        /// Uses the same scaling and rounding as ToSquareFeetText but returns the number, so the
        /// values shown by both agree.
        /// </summary>
        public static double DensityFromInternalUnits(double density)
        {
            var dens = density * 10.76391041671;

            var fixNumber = Math.Floor(Math.Log10(dens));

            double num = Math.Pow(10, fixNumber);

            double roundedToFixNumber;

            if (num <= 0)
            {
                roundedToFixNumber = dens;
            }
            else
            {
                roundedToFixNumber = (double)(Math.Round((decimal)dens / (decimal)num) * (decimal)num);
            }

            return roundedToFixNumber;
        }

        /// <summary>
        /// List order is the display order, and a new list is built on each call.
        /// </summary>
        internal static List<DisplayItem<PlacingMethod>> GetPlacingMethods()
        {
            var methodsList = new List<DisplayItem<PlacingMethod>>()
            {
                new DisplayItem<PlacingMethod>()
                {
                    DisplayName = LocalizationHelper.Localize("WnwGBg"),
                    RealName = PlacingMethod.Dense
                },
                new DisplayItem<PlacingMethod>()
                {
                    DisplayName = LocalizationHelper.Localize("HixaAQ"),
                    RealName = PlacingMethod.Triangular
                },
                new DisplayItem<PlacingMethod>()
                {
                    DisplayName = LocalizationHelper.Localize("HixaBA"),
                    RealName = PlacingMethod.Rectangular
                },
            };

            return methodsList;
        }
    }
}
