// The maker's unit enums (namespace EnumsD): the length unit the project shows, as the unit helpers of 099 and 191 report it.
namespace EnumsD
{
    public enum CurrentLengthUnit
    {
        Others,
        Meters,
        Centimeters,
        Decimeters,
        Millimeters,
        Feet,
        Inches,
        FractionalInches,
        FeetFractionalInches,
        MetersCentimeters,
        UsfSurveyFeet,
        Custom
    }
}
