using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Builds full circles from a center, a point or a radius and a plane transform
/// </summary>
internal sealed class ArcCurveBuilder
{
    /// <summary>
    /// The center
    /// </summary>
    private readonly XYZ center;

    /// <summary>
    /// The point the circle passes through
    /// </summary>
    private readonly XYZ circlePoint;

    /// <summary>
    /// The plane transform
    /// </summary>
    private readonly Transform transform;

    /// <summary>
    /// The radius
    /// </summary>
    private readonly double? radius;

    #region Revit

    /// <summary>
    ///  Initializes a new instance of the <see cref="ArcCurveBuilder" /> class.
    /// </summary>
    /// <param name="center">Circle center</param>
    /// <param name="circlePoint">Point the circle passes through</param>
    /// <param name="transform">Plane transform</param>
    /// <param name="radius">Circle radius</param>
    public ArcCurveBuilder(XYZ center, XYZ circlePoint, Transform transform, double? radius)
    {
        this.center = center;
        this.circlePoint = circlePoint;
        this.transform = transform;
        this.radius = radius;
    }

    #endregion

    #region Revit

    /// <summary>
    /// Making the circle
    /// </summary>
    /// <param name="offsetDist">The offset dist</param>
    /// <returns>Returning circle on <see cref="IList{T}"/></returns>
    public IList<Curve> BuildCurves(double? offsetDist)
    {
        IList<Curve> result;

        // A radius with no point gives a circle lying in the transform's XY plane; a radius with a
        // point orients the circle's start toward that point.
        if (this.circlePoint == null && this.radius.HasValue)
        {
            result = this.CreateCircle();
        }
        else if (this.radius.HasValue)
        {
            result = this.CreateCircleTowardsPoint();
        }
        else
        {
            try
            {
                // Both points are flattened onto the transform's XY plane so the start direction
                // lies in that plane even when the points differ in height.
                var topLeftTrans = this.ProjectToPlane(this.transform, this.center);
                if (topLeftTrans == null)
                {
                    return new List<Curve>();
                }

                var bottomLeftTrans = this.ProjectToPlane(this.transform, this.circlePoint);

                if (bottomLeftTrans == null)
                {
                    return new List<Curve>();
                }

                // If the two projected points coincide the direction has no length, and the
                // failure lands in the catch below as an empty list.
                var direction = (bottomLeftTrans - topLeftTrans).Normalize();
                // Crossing the plane normal with the in-plane direction gives the second axis, so
                // the circle lies in the transform plane.
                var normal = this.transform.BasisZ.CrossProduct(direction).Normalize();
                var arc = Arc.Create(
                    this.center,
                    this.center.DistanceTo(this.circlePoint),
                    0,
                    2 * Math.PI,
                    direction,
                    normal);

                var offsetValue = offsetDist.GetValueOrDefault();
                // Offsets under 1e-5 are treated as zero and the arc is returned as is. Example:
                // 0.00001 keeps the arc, 0.5 offsets it by 0.5 along BasisZ.
                var curve = Math.Abs(offsetValue) < 1e-5 ? arc : arc.CreateOffset(offsetValue, this.transform.BasisZ);
                result = new List<Curve> { curve };
            }
            catch
            {
                // Any failure while building gives an empty list, never null, unlike the
                // radius-and-point branch.
                result = new List<Curve>();
            }
        }

        return result;
    }
    #endregion

    #region Revit

    /// <summary>
    /// Projects a point onto the XY plane of the transform
    /// </summary>
    /// <param name="transform">The transform</param>
    /// <param name="xyz">The xyz</param>
    /// <returns>Returning projected point on <see cref="XYZ"/></returns>
    private XYZ ProjectToPlane(Transform transform, XYZ xyz)
    {
        XYZ result;

        if (xyz == null)
        {
            result = null;
        }
        else
        {
            // The point is taken into local coordinates, its local Z is dropped, and it is mapped
            // back, which puts it on the transform's XY plane.
            var localPt = transform.Inverse.OfPoint(xyz);
            var flatPt = new XYZ(localPt.X, localPt.Y, 0);
            result = transform.OfPoint(flatPt);
        }

        return result;
    }

    #endregion

    #region Revit

    /// <summary>
    /// Making the circle oriented towards the point
    /// </summary>
    /// <returns>Returning circle on <see cref="IList{T}"/></returns>
    private IList<Curve> CreateCircleTowardsPoint()
    {
        XYZ direction;

        // make the circle from the center and radius
        var chkNormal = this.ProjectToPlane(this.transform, this.circlePoint);
        direction = (chkNormal - this.ProjectToPlane(this.transform, this.center)).Normalize();
        var normal = this.transform.BasisZ.CrossProduct(direction).Normalize();
        IList<Curve> result;
        
        try
        {
            var circle = Arc.Create(
                this.center,
                this.radius.Value,
                0,
                2 * Math.PI,
                direction,
                normal);

            result = new List<Curve> { circle };
        }
        catch
        {
            // A failed build returns null here, so callers of BuildCurves can get null on this
            // path but an empty list on the others.
            result = null;
        }
        
        return result;
    }

    #endregion

    #region Revit

    /// <summary>
    /// Making the circle in the transform plane
    /// </summary>
    /// <returns>Returning circle on <see cref="IList{T}"/></returns>
    private IList<Curve> CreateCircle()
    {
        // make the circle from the center and radius
        var circle = Arc.Create(
            this.center,
            this.radius.Value,
            0,
            2 * Math.PI,
            this.transform.BasisX,
            this.transform.BasisY);

        IList<Curve> result = new List<Curve> { circle };
        return result;
    }
    #endregion
}
