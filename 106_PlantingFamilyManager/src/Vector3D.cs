namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using System;

internal sealed class Vector3D
{
    public double X;
    public double Y;
    public double Z;
    public double Length;
    public ElementId ElementReference;

    /// <summary>
    /// Length is the horizontal length only; Z is ignored. For (3, 4, 12) it is 5.
    /// </summary>
    public Vector3D(double x, double y, double z, double length = double.NaN)
    {
        X = x;
        Y = y;
        Z = z;
        Length = double.IsNaN(length) ? Math.Sqrt(x * x + y * y) : length;
    }

    /// <summary>
    /// Call after changing X or Y, because Length is not updated automatically.
    /// </summary>
    public void RecalculateLength()
    {
        Length = Math.Sqrt(X * X + Y * Y);
    }
}
