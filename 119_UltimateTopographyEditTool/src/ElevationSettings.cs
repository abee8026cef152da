/*
 * Holds three tolerance values (minimum distance, maximum distance and smoothing factor) as plain
 * mutable fields. The setters store any value without checks, and each getter returns 0 until its
 * setter has been called.
 */
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal sealed class ElevationSettings : IToleranceSettings
{
    private double minimumDistance;
    private double maximumDistance;
    private double smoothingFactor;

    public double GetMinimumDistance()
    {
        return minimumDistance;
    }

    public void SetMinimumDistance(double value)
    {
        minimumDistance = value;
    }

    public double GetMaximumDistance()
    {
        return maximumDistance;
    }

    public void SetMaximumDistance(double value)
    {
        maximumDistance = value;
    }

    public double GetSmoothingFactor()
    {
        return smoothingFactor;
    }

    public void SetSmoothingFactor(double value)
    {
        smoothingFactor = value;
    }
}
