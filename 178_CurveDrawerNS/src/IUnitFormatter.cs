using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Converts values to and from text in display units.
/// </summary>
internal interface IUnitFormatter
{
    string Convert(double value, InternalUnitType unitType);
    /// <summary>
    /// Returns false when the text cannot be parsed, and the out value must then be ignored.
    /// </summary>
    bool Convert(string text, InternalUnitType unitType, out double value);
    void Convert(Document document);
}
