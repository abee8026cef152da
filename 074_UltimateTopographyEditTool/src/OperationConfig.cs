using ToolStep = UltimateTopographyEditTool.Common.EnumsNS.MainMode; // ToolStep is 161's MainMode under another name
using UltimateTopographyEditTool.Common.EnumsNS;
using SlopeFixMode = UltimateTopographyEditTool.Common.EnumsNS.SlopePathFromPointOption; // SlopeFixMode is 161's SlopePathFromPointOption under another name
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Immutable pairing of the slope-fix mode with the elevation reference.
/// </summary>
internal sealed class OperationConfig
{
    private readonly SlopeFixMode _currentPlacementMethod;
    private readonly ElevationType _currentElevationReference;

    public OperationConfig(SlopeFixMode currentPlacementMethod, ElevationType currentElevationReference)
    {
        _currentPlacementMethod = currentPlacementMethod;
        _currentElevationReference = currentElevationReference;
    }

    public SlopeFixMode GetOperation()
    {
        return _currentPlacementMethod;
    }

    public ElevationType GetElevationType()
    {
        return _currentElevationReference;
    }

    /// <summary>
    /// The default is FixSlope measured from the internal origin.
    /// </summary>
    public static OperationConfig CreateDefault()
    {
        return new OperationConfig(SlopeFixMode.FixSlope, ElevationType.InternalOrigin);
    }
}
