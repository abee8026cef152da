// The maker's unit enums (namespace EnumsD): the symbol the project shows after lengths; None is no listed symbol.
// The UST_ names are the symbols of hosts before 2022 (099), the others those of later hosts (191).
namespace EnumsD
{
    public enum CurrentUnitSymbol
    {
        None,
        UST_None,
        UST_Apostrophe_Prime_Feet,
        UST_Centimeters_cm,
        UST_Decimeters_dm,
        UST_SingleQuote_Inches,
        UST_Meters_m,
        UST_Millimeters_mm,
        UST_LineFeet,
        UST_Feet_ft,
        Meter,
        Centimeter,
        Millimeter,
        Decimeter,
        SingleQuote,
        Ft,
        Lf,
        In,
        DoubleQuote,
        Usft
    }
}
