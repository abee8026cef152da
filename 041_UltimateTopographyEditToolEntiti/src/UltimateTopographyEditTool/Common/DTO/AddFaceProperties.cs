/*
 * Immutable density and offset pair with a validity flag, compared field by field within an
 * absolute tolerance of 0.000001.
 */
using System;

namespace UltimateTopographyEditTool.Common.DTO;

internal class AddFaceProperties
{
    public AddFaceProperties(double density, double offset, bool isValid = true)
    {
        Density = density;
        Offset = offset;
        IsValid = isValid;
    }

    public double Density { get; }
    public double Offset { get; }
    public bool IsValid { get; }

    public static AddFaceProperties Invalid()
    {
        return new AddFaceProperties(0, 0, false);
    }

    public bool AreElevationsEqual(AddFaceProperties lastProperties)
    {
        // Compares Offset, as there is no separate elevation field; 2.0 and 2.0000005 differ by
        // 5e-7 and count as equal.
        return Math.Abs(this.Offset - lastProperties.Offset) < 0.000_001;
    }

    public bool AreDensitiesEqual(AddFaceProperties lastProperties)
    {
        return Math.Abs(Density - lastProperties.Density) < 0.000_001;
    }

    public bool AreEqual(AddFaceProperties lastProperties)
    {
        // Both checks must pass.
        return AreElevationsEqual(lastProperties) && AreDensitiesEqual(lastProperties);
    }
}
