/*
 * Reshapes an open curve by rotating and uniformly scaling it about its endpoint farther from
 * anchor, so that the point at anchor moves to target. It maps the curve into a frame whose X axis
 * points at anchor, scales it, then maps it out through a frame whose X axis points at target.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveTransformer
{
    public Curve RotateAndScaleCurve(Curve curve, XYZ anchor, XYZ target)
    {
        // Unbound or cyclic curves return null instead of a result.
        if (!curve.IsBound) return null;
        if (curve.IsCyclic) return null;

        // Takes the endpoint farther from anchor. On a tie the first endpoint wins, because >=
        // keeps a.
        var basePoint = Enumerable.Range(0, 2)
            .Select(curve.GetEndPoint)
            .Aggregate((a, b) => a.DistanceTo(anchor) >= b.DistanceTo(anchor) ? a : b);

        var sourceTransform = Transform.Identity;
        var sourceX = (anchor - basePoint).Normalize();
        var sourceY = GetPerpendicular(sourceX).Normalize();
        var sourceZ = sourceX.CrossProduct(sourceY).Normalize();
        sourceTransform.Origin = basePoint;
        sourceTransform.BasisX = sourceX;
        sourceTransform.BasisY = sourceY;
        sourceTransform.BasisZ = sourceZ;
        var localCurve = curve.CreateTransformed(sourceTransform.Inverse);

        // For example, base (0,0,0), anchor (2,0,0) and target (0,4,0) give scale 2. Anchor's
        // local (2,0,0) becomes (4,0,0), which the target frame maps to (0,4,0).
        var scale = basePoint.DistanceTo(target) / basePoint.DistanceTo(anchor);
        var scaleTransform = Transform.Identity.ScaleBasis(scale);
        var scaledCurve = localCurve.CreateTransformed(scaleTransform);

        var targetTransform = Transform.Identity;
        var targetX = (target - basePoint).Normalize();
        var targetY = GetPerpendicular(targetX).Normalize();
        var targetZ = targetX.CrossProduct(targetY).Normalize();
        targetTransform.Origin = basePoint;
        targetTransform.BasisX = targetX;
        targetTransform.BasisY = targetY;
        targetTransform.BasisZ = targetZ;
        return scaledCurve.CreateTransformed(targetTransform);
    }

    /// <summary>
    /// Swaps the first nonzero component with another one and negates it, leaving the third
    /// component zero, so the dot product cancels. For example, (0,0,1) gives (1,0,0).
    /// </summary>
    private XYZ GetPerpendicular(XYZ vector)
    {
        var axisIndex = Enumerable.Range(0, 3).FirstOrDefault(i => Math.Abs(vector[i]) > 1e-9);
        var otherIndex = Enumerable.Range(0, 3).FirstOrDefault(i => i != axisIndex);
        var values = new double[3];
        values[axisIndex] = -vector[otherIndex];
        values[otherIndex] = vector[axisIndex];
        return new XYZ(values[0], values[1], values[2]);
    }
}
