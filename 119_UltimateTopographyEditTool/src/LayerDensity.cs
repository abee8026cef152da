/*
 * Immutable holder of a density, a second value stored as area and returned by GetHeight, and a
 * validity flag; CreateInvalid gives zeros marked invalid. The match methods compare within
 * 0.00001 and ignore validity: heights 2.000004 and 2.000011 differ by 0.000007, so they match.
 */
using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class LayerDensity
{
    private readonly double _density;
    private readonly double _area;
    private readonly bool _isValid;

    public LayerDensity(double density, double area, bool isValid = true)
    {
        _density = density;
        _area = area;
        _isValid = isValid;
    }

    public double Density => _density;

    public double GetHeight()
    {
        return _area;
    }

    public bool IsValid => _isValid;

    public static LayerDensity CreateInvalid()
    {
        return new LayerDensity(0,0, false);
    }

    public bool HeightMatches(LayerDensity description)
    {
        var precision = 0.00001;
        return Math.Abs(GetHeight() - description.GetHeight()) < precision;
    }

    public bool DensityMatches(LayerDensity description)
    {
        var precision = 0.00001;
        return Math.Abs(Density - description.Density) < precision;
    }

    public bool Matches(LayerDensity description)
    {
        var precision = 0.00001;
        // Matches needs both the height test and the density test to pass.
        return Math.Abs(GetHeight() - description.GetHeight()) < precision && Math.Abs(Density - description.Density) < precision;
    }
}
