using Converters;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Holds a value added to the elevation together with its face scope; the default adds 0 to the
/// whole face.
/// </summary>
internal sealed class FaceElevationOptions
{
    private readonly double _addElevation;
    private readonly FaceScope _mode;

    public FaceElevationOptions(double addElevation, FaceScope mode)
    {
        _addElevation = addElevation;
        _mode = mode;
    }

    public double AddElevation
    {
        get { return _addElevation; }
    }

    public FaceScope Mode
    {
        get { return _mode; }
    }

    public static FaceElevationOptions CreateDefault()
    {
        return new FaceElevationOptions(0d, FaceScope.WholeFace);
    }
}
