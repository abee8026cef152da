namespace ValidatorForBigValues.Modules
{
    /// <summary>
    /// A length unit handed to the validator's conversion delegate (ConvertMet): the unit converted from or to.
    /// </summary>
    public partial class clLengthUnit
    {
        public clLengthUnit(UnitsName unitName)
        {
            UnitName = unitName;
        }

        public UnitsName UnitName { get; }

        /// <summary>
        /// In the order that the import's units dialog (057's FrmUnits) numbers them.
        /// </summary>
        public enum UnitsName
        {
            Milimeter,
            Centimeter,
            Decimeter,
            Meter,
            Foot,
            Inch,
            // The names under which the wall layout window (050_VALRARO) reads Meter and Foot.
            METER = Meter,
            FEET = Foot,
            // The names under which the curb ramp window (156_CurbRampCreator) reads Centimeter and Milimeter.
            Centimeters = Centimeter,
            Millimeters = Milimeter,
            Foots = Foot,
            // The names under which the import list (039_ImportList) reads Meter, Centimeter, Foot and Inch.
            Meters = Meter,
            Santimeter = Centimeter,
            Feet = Foot,
            Inchs = Inch,
            // The names under which the planting family manager (106_PlantingFamilyManager) reads Meter and Milimeter.
            SI_meter = Meter,
            DUT_millimeter = Milimeter
        }
    }
}
