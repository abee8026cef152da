/*
 * Moves Revit profile geometry between coordinate systems. A family transform is applied to single
 * curves, curve arrays, nested curve arrays and curve loops, and profiles are either flattened to
 * a fixed height or re-expressed in a frame built on a plane. In every method, a transform that is
 * null or matches the identity (origin at zero, bases equal to the world axes, within Revit's
 * tolerance) leaves points unchanged. Lines are rebuilt from their two moved endpoints; every
 * other curve is tessellated, its points are moved, and a non-periodic Hermite spline is fitted
 * through them, so arcs and other exact curves come back as splines.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlantingFamilyManager.Main
{
    public static class TransformBL
    {
        /// <summary>
        /// Returns a new array with one curve per input curve, in the same order. Each point first
        /// goes through the family transform when that transform is not the identity, then its Z is
        /// replaced by pointOnPath, giving a copy on the horizontal plane at that height. For
        /// example, a line from (0,0,5) to (3,4,9) with no transform and pointOnPath 2 becomes
        /// (0,0,2) to (3,4,2).
        /// </summary>
        public static CurveArray GetXYProfile(CurveArray profile, double pointOnPath, Transform transformForCurrentFamily)
        {
            //Put profile on XY plane of the origin
            var modifiedProfile = new CurveArray();

            foreach (Curve curve in profile)
            {
                Curve newCurve = null;

                var line = curve as Line;

                if (line != null)
                {

                    var ptStart = line.GetEndPoint(0);
                    var ptEnd = line.GetEndPoint(1);

                    XYZ newPtStart;
                    XYZ newPtEnd;

                    newPtStart = ptStart;
                    newPtEnd = ptEnd;

                    // This test is the negation of the identity check used by the other methods,
                    // so a null or identity transform passes the endpoints through untouched.
                    if (transformForCurrentFamily != null && (!transformForCurrentFamily.Origin.IsAlmostEqualTo(XYZ.Zero) || !transformForCurrentFamily.BasisX.IsAlmostEqualTo(XYZ.BasisX) || !transformForCurrentFamily.BasisY.IsAlmostEqualTo(XYZ.BasisY) || !transformForCurrentFamily.BasisZ.IsAlmostEqualTo(XYZ.BasisZ)))
                    {
                        newPtStart = transformForCurrentFamily.OfPoint(newPtStart);
                        newPtEnd = transformForCurrentFamily.OfPoint(newPtEnd);
                    }

                    // Only Z is overwritten, so this is a straight drop along world Z rather than
                    // a projection along a plane normal; endpoints that differ only in Z become
                    // the same point here.
                    newPtStart = new XYZ(newPtStart.X, newPtStart.Y, pointOnPath);
                    newPtEnd = new XYZ(newPtEnd.X, newPtEnd.Y, pointOnPath);

                    newCurve = Line.CreateBound(newPtStart, newPtEnd);
                }
                else
                {
                    //Convert curve to points
                    IEnumerable<XYZ> points = curve.Tessellate();

                    // Tessellation points are moved one by one; this Select is deferred and only
                    // runs when the list below is built.
                    if (transformForCurrentFamily != null && (!transformForCurrentFamily.Origin.IsAlmostEqualTo(XYZ.Zero) || !transformForCurrentFamily.BasisX.IsAlmostEqualTo(XYZ.BasisX) || !transformForCurrentFamily.BasisY.IsAlmostEqualTo(XYZ.BasisY) || !transformForCurrentFamily.BasisZ.IsAlmostEqualTo(XYZ.BasisZ)))
                        points = points.Select(point => transformForCurrentFamily.OfPoint(point));

                    //Actually put on plane
                    points = points.Select(point => new XYZ(point.X, point.Y, pointOnPath)).ToList();

                    //Convert to hermite spline
                    newCurve = HermiteSpline.Create(points.ToList(), false);
                }

                modifiedProfile.Append(newCurve);
            }

            return modifiedProfile;
        }

        /// <summary>
        /// Builds a frame, cosMatrix, whose origin is newOrigin dropped onto the plane and whose Z
        /// axis is the plane normal, then maps every projected point through its inverse. Points of
        /// the plane therefore come out with local Z of zero up to rounding, and newOrigin lands at
        /// (0,0,0). The nesting of the input is kept: one new CurveArray per input array, with
        /// curves in the same order.
        /// </summary>
        public static CurveArrArray TransformToXYOrigin(CurveArrArray profile, XYZ newOrigin, Plane plane, Transform transformForCurrentFamily)
        {
            var modifiedProfile = new CurveArrArray();

            var cosMatrix = Transform.Identity;

            // The origin is projected first so that it lies on the plane; otherwise points on the
            // plane would get a nonzero local Z after the inverse mapping.
            newOrigin = ProjectPointOnPlane(plane, newOrigin);

            //Move to new origin point
            cosMatrix.Origin = newOrigin;

            var planeNormal = plane.Normal;

            //Rotate grid to path
            //Find normal first
            var newBasisX = XYZ.BasisX;
            var newBasisY = XYZ.BasisY;

            // A normal along world Z, up or down, keeps the world X and Y axes, which also avoids a
            // zero cross product. A normal of (1,0,0) gives X = (0,1,0) and Y = (0,0,1).
            if (!planeNormal.IsAlmostEqualTo(XYZ.BasisZ) && !planeNormal.IsAlmostEqualTo(-XYZ.BasisZ))
            {
                // For any other normal, X is horizontal and perpendicular to the normal, and Y =
                // normal × X completes a right-handed frame whose Z is the normal. A normal of
                // (0,1,0) gives X = (-1,0,0) and Y = (0,0,1), so the plane's local Y runs up world
                // Z.
                newBasisX = planeNormal.CrossProduct(-XYZ.BasisZ).Normalize();
                newBasisY = planeNormal.CrossProduct(newBasisX).Normalize();
            }

            cosMatrix.BasisX = newBasisX;
            cosMatrix.BasisY = newBasisY;
            cosMatrix.BasisZ = planeNormal;

            foreach (CurveArray curveArray in profile)
            {
                var modifiedCurveCurveArray = new CurveArray();

                foreach (Curve curve in curveArray)
                {
                    Curve newCurve = null;

                    var line = curve as Line;

                    if (line != null)
                    {
                        var ptStart = line.GetEndPoint(0);
                        var ptEnd = line.GetEndPoint(1);

                        XYZ newPtStart;
                        XYZ newPtEnd;

                        newPtStart = ptStart;
                        newPtEnd = ptEnd;

                        if (transformForCurrentFamily != null && (!transformForCurrentFamily.Origin.IsAlmostEqualTo(XYZ.Zero) || !transformForCurrentFamily.BasisX.IsAlmostEqualTo(XYZ.BasisX) || !transformForCurrentFamily.BasisY.IsAlmostEqualTo(XYZ.BasisY) || !transformForCurrentFamily.BasisZ.IsAlmostEqualTo(XYZ.BasisZ)))
                        {
                            newPtStart = transformForCurrentFamily.OfPoint(newPtStart);
                            newPtEnd = transformForCurrentFamily.OfPoint(newPtEnd);
                        }


                        // The family transform is applied before the projection, so the moved
                        // point is projected onto the plane exactly as it was passed in.
                        newPtStart = ProjectPointOnPlane(plane, newPtStart);
                        newPtEnd = ProjectPointOnPlane(plane, newPtEnd);

                        // Inverse maps world coordinates into the frame, so the results are
                        // coordinates relative to newOrigin along the new axes.
                        newPtStart = cosMatrix.Inverse.OfPoint(newPtStart);
                        newPtEnd = cosMatrix.Inverse.OfPoint(newPtEnd);

                        newCurve = Line.CreateBound(newPtStart, newPtEnd);
                    }
                    else
                    {
                        //Convert curve to points
                        IEnumerable<XYZ> points = curve.Tessellate();

                        if (transformForCurrentFamily != null && (!transformForCurrentFamily.Origin.IsAlmostEqualTo(XYZ.Zero) || !transformForCurrentFamily.BasisX.IsAlmostEqualTo(XYZ.BasisX) || !transformForCurrentFamily.BasisY.IsAlmostEqualTo(XYZ.BasisY) || !transformForCurrentFamily.BasisZ.IsAlmostEqualTo(XYZ.BasisZ)))
                            points = points.Select(point => transformForCurrentFamily.OfPoint(point));

                        //Actually put on plane
                        points = points.Select(point => ProjectPointOnPlane(plane, point)).Select(point => cosMatrix.Inverse.OfPoint(point)).ToList();

                        //Convert to hermite spline
                        newCurve = HermiteSpline.Create(points.ToList(), false);
                    }

                    modifiedCurveCurveArray.Append(newCurve);
                }

                modifiedProfile.Append(modifiedCurveCurveArray);
            }

            return modifiedProfile;
        }

        /// <summary>
        /// Plane.Project gives the point's UV coordinates along the plane's XVec and YVec, plus a
        /// distance that is discarded; the point is rebuilt as Origin + U·XVec + V·YVec, the foot
        /// of the perpendicular. For a plane at the origin with XVec (1,0,0) and YVec (0,1,0), the
        /// point (2,3,7) gives UV (2,3) and the result (2,3,0).
        /// </summary>
        public static XYZ ProjectPointOnPlane(Plane targetPlane, XYZ targetPoint)
        {
            XYZ newPoint = null;
            UV newHost = null;
            double ditance = 0;
            targetPlane.Project(targetPoint, out newHost, out ditance);
            newPoint = targetPlane.Origin + (newHost.U * targetPlane.XVec + newHost.V * targetPlane.YVec);
            return newPoint;
        }

        /// <summary>
        /// Returns the same Plane instance when the transform is null or the identity. Otherwise it
        /// builds a new plane whose origin is moved with OfPoint and whose axes are turned with
        /// OfVector, which ignores translation, so the normal follows the rotation.
        /// </summary>
        public static Plane TransformPlane(Plane plane, Transform transformForCurrentFamily)
        {
            if (transformForCurrentFamily is null)
                return plane;

            if (transformForCurrentFamily.Origin.IsAlmostEqualTo(XYZ.Zero) && transformForCurrentFamily.BasisX.IsAlmostEqualTo(XYZ.BasisX) && transformForCurrentFamily.BasisY.IsAlmostEqualTo(XYZ.BasisY) && transformForCurrentFamily.BasisZ.IsAlmostEqualTo(XYZ.BasisZ))
                return plane;

            XYZ origin = plane.Origin;
            var xvec = plane.XVec;
            var yvec = plane.YVec;

            Plane newPlane = null;

            newPlane = Autodesk.Revit.DB.Plane.CreateByOriginAndBasis(transformForCurrentFamily.OfPoint(origin), transformForCurrentFamily.OfVector(xvec), transformForCurrentFamily.OfVector(yvec));

            return newPlane;
        }

        /// <summary>
        /// Unlike the collection overloads, this one never returns its argument: the null and
        /// identity cases return a clone, so the caller always gets its own copy.
        /// </summary>
        public static Curve TransformCurve(Curve curve, Transform transformForCurrentFamily)
        {
            Curve newCurve = null;
            if (transformForCurrentFamily is null)
                return curve.Clone();

            if (transformForCurrentFamily.Origin.IsAlmostEqualTo(XYZ.Zero) && transformForCurrentFamily.BasisX.IsAlmostEqualTo(XYZ.BasisX) && transformForCurrentFamily.BasisY.IsAlmostEqualTo(XYZ.BasisY) && transformForCurrentFamily.BasisZ.IsAlmostEqualTo(XYZ.BasisZ))
                return curve.Clone();

            var line = curve as Line;
            if (line != null)
            {
                var ptStart = line.GetEndPoint(0);
                var ptEnd = line.GetEndPoint(1);
                newCurve = Line.CreateBound(transformForCurrentFamily.OfPoint(ptStart), transformForCurrentFamily.OfPoint(ptEnd));
            }
            else
            {
                // The spline is fitted through the tessellation points, so it follows the original
                // shape only as closely as those points do.
                IEnumerable<XYZ> points = curve.Tessellate();
                points = points.Select(point => transformForCurrentFamily.OfPoint(point));
                newCurve = HermiteSpline.Create(points.ToList(), false);
            }

            return newCurve;
        }

        /// <summary>
        /// For a null or identity transform this returns the very same CurveArray, not a copy, so
        /// changes to the result also change the input. Otherwise a new array holds one rebuilt
        /// curve per input curve, in order.
        /// </summary>
        public static CurveArray TransformCurve(CurveArray curveArray, Transform transformForCurrentFamily)
        {
            if (transformForCurrentFamily is null)
                return curveArray;

            if (transformForCurrentFamily.Origin.IsAlmostEqualTo(XYZ.Zero) && transformForCurrentFamily.BasisX.IsAlmostEqualTo(XYZ.BasisX) && transformForCurrentFamily.BasisY.IsAlmostEqualTo(XYZ.BasisY) && transformForCurrentFamily.BasisZ.IsAlmostEqualTo(XYZ.BasisZ))
                return curveArray;

            var newCurveArray = new CurveArray();
            foreach (Curve originalCurve in curveArray)
            {
                Curve newCurve = null;
                var line = originalCurve as Line;
                if (line != null)
                {
                    var ptStart = line.GetEndPoint(0);
                    var ptEnd = line.GetEndPoint(1);

                    newCurve = Line.CreateBound(transformForCurrentFamily.OfPoint(ptStart), transformForCurrentFamily.OfPoint(ptEnd));
                }
                else
                {
                    IEnumerable<XYZ> points = originalCurve.Tessellate();
                    points = points.Select(point => transformForCurrentFamily.OfPoint(point));
                    newCurve = HermiteSpline.Create(points.ToList(), false);
                }
                newCurveArray.Append(newCurve);
            }

            return newCurveArray;
        }

        /// <summary>
        /// Same rule as the CurveArray overload, one level deeper: the input is returned as-is for
        /// null or identity, otherwise every inner array is rebuilt into a new CurveArrArray with
        /// the same nesting.
        /// </summary>
        public static CurveArrArray TransformCurve(CurveArrArray curveArrArray, Transform transformForCurrentFamily)
        {
            if (transformForCurrentFamily is null)
                return curveArrArray;

            if (transformForCurrentFamily.Origin.IsAlmostEqualTo(XYZ.Zero) && transformForCurrentFamily.BasisX.IsAlmostEqualTo(XYZ.BasisX) && transformForCurrentFamily.BasisY.IsAlmostEqualTo(XYZ.BasisY) && transformForCurrentFamily.BasisZ.IsAlmostEqualTo(XYZ.BasisZ))
                return curveArrArray;

            var newCurveArrArray = new CurveArrArray();

            foreach (CurveArray curveArray in curveArrArray)
            {
                var modifiedCurveCurveArray = new CurveArray();

                foreach (Curve originalCurve in curveArray)
                {
                    Curve newCurve = null;
                    var line = originalCurve as Line;
                    if (line != null)
                    {
                        var ptStart = line.GetEndPoint(0);
                        var ptEnd = line.GetEndPoint(1);

                        newCurve = Line.CreateBound(transformForCurrentFamily.OfPoint(ptStart), transformForCurrentFamily.OfPoint(ptEnd));
                    }
                    else
                    {
                        IEnumerable<XYZ> points = originalCurve.Tessellate();
                        points = points.Select(point => transformForCurrentFamily.OfPoint(point));
                        newCurve = HermiteSpline.Create(points.ToList(), false);
                    }

                    modifiedCurveCurveArray.Append(newCurve);
                }

                newCurveArrArray.Append(modifiedCurveCurveArray);
            }

            return newCurveArrArray;
        }

        /// <summary>
        /// Returns the input list itself for null or identity. Otherwise each loop is rebuilt curve
        /// by curve; CurveLoop.Append needs each curve to start where the previous one ended, and
        /// this still holds because one transform maps each shared endpoint to the same place.
        /// </summary>
        public static List<CurveLoop> TransformCurve(List<CurveLoop> curveLoops, Transform transformForCurrentFamily)
        {
            if (transformForCurrentFamily is null)
                return curveLoops;

            if (transformForCurrentFamily.Origin.IsAlmostEqualTo(XYZ.Zero) && transformForCurrentFamily.BasisX.IsAlmostEqualTo(XYZ.BasisX) && transformForCurrentFamily.BasisY.IsAlmostEqualTo(XYZ.BasisY) && transformForCurrentFamily.BasisZ.IsAlmostEqualTo(XYZ.BasisZ))
                return curveLoops;

            var newCurveLoops = new List<CurveLoop>();

            foreach (CurveLoop curveLoop in curveLoops)
            {
                CurveLoop newCurveLoop = new CurveLoop();

                foreach (Curve originalCurve in curveLoop)
                {
                    Curve newCurve = null;
                    var line = originalCurve as Line;
                    if (line != null)
                    {
                        var ptStart = line.GetEndPoint(0);
                        var ptEnd = line.GetEndPoint(1);

                        newCurve = Line.CreateBound(transformForCurrentFamily.OfPoint(ptStart), transformForCurrentFamily.OfPoint(ptEnd));
                    }
                    else
                    {
                        IEnumerable<XYZ> points = originalCurve.Tessellate();
                        points = points.Select(point => transformForCurrentFamily.OfPoint(point));
                        newCurve = HermiteSpline.Create(points.ToList(), false);
                    }

                    newCurveLoop.Append(newCurve);
                }

                newCurveLoops.Add(newCurveLoop);
            }

            return newCurveLoops;
        }

    }
}
