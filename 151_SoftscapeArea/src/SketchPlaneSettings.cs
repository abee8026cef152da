namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
/// <summary>
/// Holds the work-plane options and the base and top offsets for a sketch plane; plain storage with
/// no validation of the offsets.
/// </summary>
internal sealed class SketchPlaneSettings
{
    private Edge2 _Options;
    private double _BaseOffset;
    private double _TopOffset;

    public SketchPlaneSettings()
    {
    }

    public Edge2 GetOptions()
    {
        return _Options;
    }

    public void SetOptions(Edge2 value)
    {
        _Options = value;
    }

    public double GetBaseOffset()
    {
        return _BaseOffset;
    }

    public void SetBaseOffset(double value)
    {
        _BaseOffset = value;
    }

    public double GetTopOffset()
    {
        return _TopOffset;
    }

    public void SetTopOffset(double value)
    {
        _TopOffset = value;
    }
}
