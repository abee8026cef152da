/*
 * Holds a fixed elevation reference made of a horizontal offset, a vertical offset and the
 * elevation kind they apply to. The constructor sets these values once, and three getters read
 * them back.
 */
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal sealed class ElevationOrigin
{
    private readonly double _horizontalOffset;
    private readonly double _verticalOffset;
    private readonly global::UltimateTopographyEditTool.Common.EnumsNS.ElevationType _elevationKind;
    public ElevationOrigin(double horizontalOffset, double verticalOffset, global::UltimateTopographyEditTool.Common.EnumsNS.ElevationType elevationKind)
    {
        _horizontalOffset = horizontalOffset;
        _verticalOffset = verticalOffset;
        _elevationKind = elevationKind;
    }
    public double GetHorizontalOffset()
    {
        return _horizontalOffset;
    }

    public double GetVerticalOffset()
    {
        return _verticalOffset;
    }

    public global::UltimateTopographyEditTool.Common.EnumsNS.ElevationType GetElevationKind()
    {
        return _elevationKind;
    }

    /// <summary>
    /// Builds the fallback origin from zero offsets and the InternalOrigin kind. Each call returns
    /// a new instance, so callers never share one object.
    /// </summary>
    public static ElevationOrigin Default()
    {
        return new ElevationOrigin(0, 0,
            global::UltimateTopographyEditTool.Common.EnumsNS.ElevationType.InternalOrigin);
    }
}
