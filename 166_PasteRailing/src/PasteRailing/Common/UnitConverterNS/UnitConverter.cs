/*
 * Formats and parses unit text using one document's Units, which Initialise caches in static
 * fields. Initialise must run before Format, ResetValue or TryParse, because they pass the cached
 * Units to UnitFormatUtils. InterfaceWindowClass.Show calls Initialise each time the window opens,
 * so the last document shown wins.
 */
using Autodesk.Revit.DB;

namespace PasteRailing.Common.UnitConverterNS;

public class UnitConverter
{
    private static Units DocumentUnits;
    private static FormatValueOptions DocumentFormatOptions;

    public static string Format(double value, MyUnits myUnit)
    {
        string res = UnitFormatUtils.Format(DocumentUnits, myUnit.GetSpecTypeId(), value, false);
        return res;
    }

    public static string ResetValue(string text, MyUnits myUnit)
    {
        // Normalises user text: parseable text is re-rendered in the document's format, and
        // unparseable text comes back unchanged.
        string res = TryParse(text, myUnit, out double value) ? Format(value, myUnit) : text;
        return res;
    }

    public static bool TryParse(string text, MyUnits myUnit, out double value)
    {
        // Null text gives false and a value of 0 without calling Revit.
        if (text == null)
        {
            value = default;
            return false;
        }

        bool res = UnitFormatUtils.TryParse(DocumentUnits, myUnit.GetSpecTypeId(), text, out value);
        return res;
    }

    public static void Initialise(Document doc)
    {
        DocumentUnits = doc.GetUnits();
        FormatOptions formatOptions = DocumentUnits.GetFormatOptions(SpecTypeId.Length);
        DocumentFormatOptions = new FormatValueOptions();
        DocumentFormatOptions.SetFormatOptions(formatOptions);
        DocumentFormatOptions.AppendUnitSymbol = true;
    }
}
