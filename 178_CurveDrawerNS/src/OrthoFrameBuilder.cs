/*
 * Finds, for a plane normal, which of six signed coordinate axes lies most nearly in the plane. It
 * returns that axis projected into the plane as a unit vector.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class OrthoFrameBuilder
{
    private const double ComponentTolerance = 1e-9;

    private readonly XYZ firstPoint;
    private readonly XYZ secondPoint;
    private readonly IPointMapper pointMapper;
    private readonly Plane plane;
    /// <summary>
    /// Candidate axes in tie-break order. Among equally long projections, the later entry wins.
    /// </summary>
    private IList<XYZ> axes = new List<XYZ>
    {
        XYZ.BasisX,
        XYZ.BasisY,
        XYZ.BasisX.Negate(),
        XYZ.BasisY.Negate(),
        XYZ.BasisZ,
        XYZ.BasisZ.Negate()
    };

    public XYZ Direction { get; set; }

    /// <summary>
    /// Builds an orthonormal frame whose Z lies along the normal line, and drops each axis's frame
    /// Z component. It keeps the longest result and maps it back to world space. Example: normal
    /// (0,0,1) gives frame X (1,0,0) and Y (0,-1,0). The four horizontal axes tie at length 1, so
    /// the last, -BasisY, is chosen and (0,-1,0) is returned.
    /// </summary>
    private XYZ GetClosestAxis(XYZ normal)
    {
        XYZ basisX = GetPerpendicular(normal).Normalize();
        XYZ basisY = basisX.CrossProduct(normal).Normalize();
        Transform frame = Transform.Identity;
        frame.BasisX = basisX;
        frame.BasisY = basisY;
        frame.BasisZ = basisX.CrossProduct(basisY).Normalize();
        XYZ longest = axes
            .Select(a => frame.Inverse.OfVector(a))
            .Select(v => new XYZ(v.X, v.Y, 0))
            .OrderBy(v => v.GetLength())
            .LastOrDefault();
        XYZ axis = frame.OfVector(longest).Normalize();
        return axis;
    }

    /// <summary>
    /// Negates one component and swaps it with another, so the dot product with the input is zero.
    /// Example: (0,0,1) gives (1,0,0). The input must be non-zero.
    /// </summary>
    private XYZ GetPerpendicular(XYZ vector)
    {
        int primaryIndex = Enumerable.Range(0, 3).FirstOrDefault(i => Math.Abs(vector[i]) > ComponentTolerance);
        int secondaryIndex = Enumerable.Range(0, 3).FirstOrDefault(i => i != primaryIndex);
        double[] values = new double[3];
        values[primaryIndex] = -vector[secondaryIndex];
        values[secondaryIndex] = vector[primaryIndex];
        XYZ perpendicular = new XYZ(values[0], values[1], values[2]);
        return perpendicular;
    }
}
