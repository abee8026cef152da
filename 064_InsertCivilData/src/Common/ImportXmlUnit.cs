/*
 * Translates a unit name read as text into a Revit unit id plus a factor to apply to values in
 * that unit.
 */
using Autodesk.Revit.DB;

namespace InsertCivilData.Common
{
    public class ImportXmlUnit
    {
        public static ImportXmlUnit GetImportXmlUnit( string text )
        {
            // Matching is exact and case-sensitive; any other text returns null, so callers must
            // check the result.
            switch ( text )
            {
                case "meter": return new ImportXmlUnit( UnitTypeId.Meters, 1 );
                case "angstrom": return new ImportXmlUnit( UnitTypeId.Meters, 1e-10 );
                // Miles are expressed as feet with factor 5280, so a value of 2 corresponds to
                // 10560 feet.
                case "monomile": return new ImportXmlUnit( UnitTypeId.Feet, 5280 );
                case "centimeter": return new ImportXmlUnit( UnitTypeId.Centimeters, 1 );
                case "foot": return new ImportXmlUnit( UnitTypeId.Feet, 1 );
                case "footUS": return new ImportXmlUnit( UnitTypeId.Feet, 1.000002000004 );
                case "inch": return new ImportXmlUnit( UnitTypeId.Inches, 1 );
                case "millimeter": return new ImportXmlUnit( UnitTypeId.Millimeters, 1 );
            }

            return null;
        }

        public ImportXmlUnit( ForgeTypeId mainUnit, double multiplicator )
        {
            MainUnit = mainUnit;
            Multiplicator = multiplicator;
        }

        public ForgeTypeId MainUnit { get; }

        public double Multiplicator { get; }
    }
}
