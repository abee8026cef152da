/*
 * Holds a mutable pair of elevation settings, a type and a numeric value. The constructor routes
 * both values through the setters, so each field is assigned in one place.
 */
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ElevationSetting
{
    private ElevationType m_newelElevationType;
    private double m_newCustomElevationValue;

    public ElevationSetting(ElevationType newelElevationType, double newCustomElevationValue)
    {
        SetElevationType(newelElevationType);
        SetElevationValue(newCustomElevationValue);
    }

    public ElevationType GetElevationType()
    {
        return m_newelElevationType;
    }

    public void SetElevationType(ElevationType newelElevationType)
    {
        m_newelElevationType = newelElevationType;
    }

    public double GetElevationValue()
    {
        return m_newCustomElevationValue;
    }

    public void SetElevationValue(double newCustomElevationValue)
    {
        m_newCustomElevationValue = newCustomElevationValue;
    }

    /// <summary>
    /// The default setting is InternalOrigin with a value of 0.
    /// </summary>
    public static ElevationSetting CreateDefault()
    {
        return new ElevationSetting(ElevationType.InternalOrigin, 0);
    }
}
