namespace ValidatorForBigValues.Enums
{
    /// <summary>
    /// The project's display unit for lengths, as the validator reads and writes big values in it.
    /// </summary>
    public enum CurrentLengthUnit
    {
        Meters,
        MetersAndCentimeters,
        Centimeters,
        Decimeters,
        Millimeters,
        Feet,
        PoundsAndFractionalInches_Foot_Inch,
        Inches,
        FractionalInches_Inch,
        USStandartFeet_US_Foot
    }
}
