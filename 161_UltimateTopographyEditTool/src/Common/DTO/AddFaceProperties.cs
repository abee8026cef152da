/*
 * Carries the density and offset read for a clicked face, with a validity flag, and compares two
 * such sets within an absolute tolerance of 0.00001 so that tiny floating-point differences do not
 * count as a change.
 */
using System;

namespace UltimateTopographyEditTool.Common.DTO;

/// <summary>
/// Properties of clicked <see cref="Autodesk.Revit.DB.TessellatedFace"/>.
/// </summary>
internal class AddFaceProperties
{
    public double Density { get; }
    public double Offset { get; }

    public bool IsValid { get; }

    public AddFaceProperties(double density, double offset, bool isValid = true)
    {
        Density = density;
        Offset = offset;
        IsValid = isValid;
    }

    /// <summary>
    /// Zero density and zero offset, flagged invalid.
    /// </summary>
    public static AddFaceProperties Invalid()
    {
        return new AddFaceProperties(0, 0, false);
    }

    public bool AreElevationsEqual(AddFaceProperties lastProperties)
    {
        // Offset is the value treated as elevation here; IsValid is not part of any of these
        // comparisons.
        return Math.Abs(Offset - lastProperties.Offset) < 0.00001;
    }

    public bool AreDensitiesEqual(AddFaceProperties lastProperties)
    {
        return Math.Abs(Density - lastProperties.Density) < 0.00001;
    }

    public bool AreEqual(AddFaceProperties lastProperties)
    {
        return Math.Abs(Offset - lastProperties.Offset) < 0.00001 && Math.Abs(Density - lastProperties.Density) < 0.00001;
    }
}
