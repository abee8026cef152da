/*
 * Mutable holder pairing an elevation reference type with a numeric elevation. The constructor
 * routes both through the setters, and CreateDefault gives an internal-origin reference with value
 * 0.
 */
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ElevationSettings2
{
    private ElevationType _elevationType;
    /// <summary>
    /// Stored exactly as given; no unit conversion or range check is applied.
    /// </summary>
    private double _inputValue;

    public ElevationSettings2(ElevationType type, double value)
    {
        SetElevationType(type);
        SetElevation(value);
    }

    public ElevationType GetElevationType()
    {
        return _elevationType;
    }

    public void SetElevationType(ElevationType elevationType)
    {
        _elevationType = elevationType;
    }

    public double GetElevation()
    {
        return _inputValue;
    }

    public void SetElevation(double inputValue)
    {
        _inputValue = inputValue;
    }

    public static ElevationSettings2 CreateDefault()
    {
        return new ElevationSettings2(ElevationType.InternalOrigin, 0);
    }
}
