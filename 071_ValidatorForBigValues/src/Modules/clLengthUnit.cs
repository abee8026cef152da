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
            Foots = Foot
        }
    }
}
