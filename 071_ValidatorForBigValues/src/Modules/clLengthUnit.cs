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

        public enum UnitsName
        {
            Foot,
            Inch,
            Meter,
            Decimeter,
            Centimeter,
            Milimeter,
            // The names under which the wall layout window (050_VALRARO) reads Meter and Foot.
            METER = Meter,
            FEET = Foot,
            // The names under which the curb ramp window (156_CurbRampCreator) reads Centimeter and Milimeter.
            Centimeters = Centimeter,
            Millimeters = Milimeter
        }
    }
}
