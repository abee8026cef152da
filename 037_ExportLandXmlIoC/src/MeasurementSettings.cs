/*
 * An immutable holder of the chosen display unit, coordinate type and angle text. GetLabel returns
 * the angle text exactly as it was passed in.
 */
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using Converters;
using CoordinateSystemType = Converters.ProjectScope;

class MeasurementSettings
{
    public DisplayUnit SelectedSystemOfMeasurement { get; }
    public CoordinateSystemType CoordinateType { get; }
    private readonly string angleText;

    public MeasurementSettings(string angleText, CoordinateSystemType coordinateType, DisplayUnit selectedSystemOfMeasurement)
    {
        SelectedSystemOfMeasurement = selectedSystemOfMeasurement;
        CoordinateType = coordinateType;
        this.angleText = angleText;
    }
    public string GetLabel()
    {
        return angleText;
    }
}
