using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ElevationSettings {
    public ElevationSettings(double minElevation, double maxElevation, ElevationType elevationType) {
        _minElevation = minElevation;
        _maxElevation = maxElevation;
        _elevationType = elevationType;
    }

    public double GetMinElevation() {
        return _minElevation;
    }

    public double GetMaxElevation() {
        return _maxElevation;
    }

    public ElevationType GetElevationType() {
        return _elevationType;
    }

    /// <summary>
    /// Значения по умочанию.
    /// </summary>
    public static ElevationSettings CreateDefault() {
        // Defaults: both elevation bounds 0, measured from the internal origin.
        return new ElevationSettings(0, 0, ElevationType.InternalOrigin);
    }

    private readonly double _minElevation;
    private readonly double _maxElevation;
    private readonly ElevationType _elevationType;
}
