/*
 * Fixed bundle of the export's file path, coordinate basis and unit system; only the unit and the
 * coordinate basis are exposed, and the path stays private.
 */
using Autodesk.Revit.DB;
using Converters;

internal sealed class MeasurementOptions
{
    private readonly DisplayUnit _selectedSystemOfMeasurement;
    private readonly ProjectScope _coordinateType;
    private readonly string _filePath;

    public MeasurementOptions(string filePath, ProjectScope coordinateType, DisplayUnit selectedSystemOfMeasurement)
    {
        _selectedSystemOfMeasurement = selectedSystemOfMeasurement;
        _coordinateType = coordinateType;
        _filePath = filePath;
    }

    public DisplayUnit SelectedSystemOfMeasurement => _selectedSystemOfMeasurement;

    public ProjectScope CoordinateType => _coordinateType;
}
