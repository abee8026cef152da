/*
 * Maps a unit name from imported XML to a Revit unit id paired with a multiplier.
 */
using Autodesk.Revit.DB;

namespace InsertCivilData.Common
{
    public class ImportXmlUnit
    {
       public ImportXmlUnit(ForgeTypeId mainUnit, double multiplicator)
        {
            MainUnit = mainUnit;
            Multiplicator = multiplicator;
        }
        
        public ForgeTypeId MainUnit { get;  }
        
        public double Multiplicator { get; }
        /// <summary>
        /// Matching is exact and case-sensitive; any other text, including null, returns null, so
        /// callers must check the result. Units without their own id reuse another id with a
        /// factor: "kilometers" gives Meters with 1000, and "miles_us" gives Feet with 5280.
        /// </summary>
        public static ImportXmlUnit GetImportXmlUnit(string text)
        {
            switch (text)
            {
                case "feet":
                    return new ImportXmlUnit(UnitTypeId.Feet, 1.0);
                case "foot_us":
                    return new ImportXmlUnit(UnitTypeId.Feet, 1.000002000004);
                case "inches":
                    return new ImportXmlUnit(UnitTypeId.Inches, 1.0);
                case "miles_us":
                     return new ImportXmlUnit(UnitTypeId.Feet, 5280.0);
                case "millimeters":
                    return new ImportXmlUnit(UnitTypeId.Millimeters, 1);
                case "centimeters":
                    return new ImportXmlUnit(UnitTypeId.Centimeters, 1);
                case "meters":
                    return new ImportXmlUnit(UnitTypeId.Meters, 1);
                case "kilometers":
                    return new ImportXmlUnit(UnitTypeId.Meters, 1000);
            }

            return null;
        }
    }
}
