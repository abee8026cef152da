/*
 * Holds two axes, a plane, a view plane provider and a settable Direction, together with a list of
 * the six signed coordinate axes.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal sealed class PlaneDirectionHelper
{
    private readonly XYZ firstAxis;
    private readonly XYZ secondAxis;
    private readonly ViewPlaneProvider viewPlaneProvider;
    private readonly Plane plane;
    /// <summary>
    /// The order is +X, +Y, -X, -Y, +Z, -Z, so the X and Y axes come first and the Z axes last.
    /// </summary>
    private IList<XYZ> directions = new List<XYZ>()
    {
        XYZ.BasisX,
        XYZ.BasisY,
        XYZ.BasisX.Negate(),
        XYZ.BasisY.Negate(),
        XYZ.BasisZ,
        XYZ.BasisZ.Negate()
    };

    public XYZ Direction { get; set; }
}
