using Autodesk.Revit.DB;
using ValidatorForBigValues.Modules;

/// <summary>
/// Converting measurement units
/// </summary>
internal sealed class DocumentUnitConverter
{

    /// <summary>
    /// Project document
    /// </summary>
    Document _Document;

    /// <summary>
    /// Old connector to Revit to measure document lengths
    /// </summary>
    clOldConnector _Convertor;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="doc">Project document</param>
    public DocumentUnitConverter(Document doc)
    {
        _Document = doc;
        _Convertor = new clOldConnector(doc);
    }

    /// <summary>
    /// Converting a length measure between the selected units and feet
    /// </summary>
    private double ConvertMeasure(double _dbl, clLengthUnit.UnitsName uns)
    {
        // The value is read as being in the given unit and returned in feet, the internal length
        // unit of the Revit API.
        return _Convertor.Convert(_dbl, new clLengthUnit(uns), new clLengthUnit(clLengthUnit.UnitsName.Foot));
    }

    /// <summary>
    /// Converting point by selected units
    /// </summary>
    public XYZ ConvertPoint(XYZ _xyz, clLengthUnit.UnitsName _unitsname)
    {
        // Each axis is converted on its own, so the point keeps its direction and only its scale
        // changes.
        return new XYZ(ConvertMeasure(_xyz.X, _unitsname), ConvertMeasure(_xyz.Y, _unitsname), ConvertMeasure(_xyz.Z, _unitsname));
    }

    /// <summary>
    /// Creating document units for the selected UnitsName
    /// </summary>
    public Units CreateUnits(clLengthUnit.UnitsName _UnitsName)
    {
        // Stays null for any unit not listed below, so callers receive null rather than a default
        // unit set.
        Units uUnits = null;
        switch (_UnitsName)
        {
            case clLengthUnit.UnitsName.Foot:
                uUnits = new Units(UnitSystem.Imperial);
                // Only the length format is overridden; other specs keep the defaults of the
                // chosen unit system.
                uUnits.SetFormatOptions(SpecTypeId.Length, new FormatOptions(UnitTypeId.Feet));
                break;
            case clLengthUnit.UnitsName.Meter:
                uUnits = new Units(UnitSystem.Metric);
                uUnits.SetFormatOptions(SpecTypeId.Length, new FormatOptions(UnitTypeId.Meters));
                break;
            case clLengthUnit.UnitsName.Santimeter:
                uUnits = new Units(UnitSystem.Metric);
                uUnits.SetFormatOptions(SpecTypeId.Length, new FormatOptions(UnitTypeId.Centimeters));
                break;
            case clLengthUnit.UnitsName.Milimeter:
                uUnits = new Units(UnitSystem.Metric);
                uUnits.SetFormatOptions(SpecTypeId.Length, new FormatOptions(UnitTypeId.Millimeters));
                break;
        }
        return uUnits;
    }
}
