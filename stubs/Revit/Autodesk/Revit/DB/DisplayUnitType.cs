// Stand-in for the host (Revit API): the display units of the units settings before unit ids replaced them.
namespace Autodesk.Revit.DB
{
    public enum DisplayUnitType
    {
        DUT_UNDEFINED = -2,
        DUT_METERS = 0,
        DUT_CENTIMETERS = 1,
        DUT_MILLIMETERS = 2,
        DUT_DECIMAL_FEET = 3,
        DUT_FEET_FRACTIONAL_INCHES = 4,
        DUT_FRACTIONAL_INCHES = 5,
        DUT_DECIMAL_INCHES = 6,
        DUT_METERS_CENTIMETERS = 7,
        DUT_DECIMETERS = 8,
        DUT_DECIMAL_US_SURVEY_FEET = 9,
        DUT_PERCENTAGE = 10,
        DUT_SLOPE_DEGREES = 11,
        DUT_RADIANS = 12
    }
}
