/*
 * Moves Revit geometry by an optional family Transform, treating a null transform or one almost
 * equal to identity as no change. Lines are rebuilt from their mapped end points; every other
 * curve is tessellated and rebuilt as a non-periodic HermiteSpline through the mapped points.
 * GetXYProfile also flattens each curve to a given Z, and TransformToXYOrigin projects a nested
 * profile onto a plane and re-expresses it in a frame built on that plane, using
 * ProjectPointOnPlane for both the origin and the points. The methods share no state and can be
 * called in any order. When nothing is to be done, TransformPlane and the collection overloads of
 * TransformCurve hand back their input object, while the single-curve overload returns a clone.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace PlantingFamilyManager.Main
{
    public static class TransformBL
    {
        #region Получает трансформированные кривые в отверстиях (из формата в проекте на уровне задающей плоскости, в формате для текущего семейства на опорной)
        /// <summary>
        /// Each curve is mapped by transformForCurrentFamily when one is given and differs from
        /// identity, then every point gets Z = pointOnPath, so the result lies in a horizontal
        /// plane at that height. Example: with a null transform and pointOnPath 2, the line
        /// (0,0,5)-(10,0,5) becomes (0,0,2)-(10,0,2). A line that is vertical after the transform
        /// collapses to one point, and Line.CreateBound fails on it.
        /// </summary>
        public static CurveArray GetXYProfile(CurveArray profile, double pointOnPath, Transform transformForCurrentFamily)
        {
            var curveOfProfile = new CurveArray();

            foreach (Curve item in profile)
            {
                Curve curve = null;
                if (item is Line line)
                {
                    XYZ pointStart = line.GetEndPoint(0);
                    XYZ pointEnd = line.GetEndPoint(1);



                    XYZ p_pointStart = pointStart;
                    XYZ p_pointEnd = pointEnd;
                    if (transformForCurrentFamily != null)
                    {
                        // IsAlmostEqualTo compares within Revit's default tolerance, so a
                        // transform that differs from identity only below it is skipped and the
                        // points stay as they are.
                        bool isNotIdentity = !transformForCurrentFamily.Origin.IsAlmostEqualTo(XYZ.Zero) ||
                                             !transformForCurrentFamily.BasisX.IsAlmostEqualTo(XYZ.BasisX) ||
                                             !transformForCurrentFamily.BasisY.IsAlmostEqualTo(XYZ.BasisY) ||
                                             !transformForCurrentFamily.BasisZ.IsAlmostEqualTo(XYZ.BasisZ);
                        if (isNotIdentity)
                        {
                            p_pointStart = transformForCurrentFamily.OfPoint(p_pointStart);
                            p_pointEnd = transformForCurrentFamily.OfPoint(p_pointEnd);
                        }
                    }

                    // Z is overwritten after the transform, so only the transform's effect on X
                    // and Y survives.
                    p_pointStart = new XYZ(p_pointStart.X, p_pointStart.Y, pointOnPath);
                    p_pointEnd = new XYZ(p_pointEnd.X, p_pointEnd.Y, pointOnPath);
                    curve = Line.CreateBound(p_pointStart, p_pointEnd);
                }
                else
                {
                    // Tessellate returns points along the curve, ends included; the curve is
                    // rebuilt as a HermiteSpline through them, so arcs and other types come back
                    // as approximations of a different type.
                    IEnumerable<XYZ> polyline = item.Tessellate();
                    if (transformForCurrentFamily != null)
                    {
                        bool isNotIdentity = !transformForCurrentFamily.Origin.IsAlmostEqualTo(XYZ.Zero) ||
                                             !transformForCurrentFamily.BasisX.IsAlmostEqualTo(XYZ.BasisX) ||
                                             !transformForCurrentFamily.BasisY.IsAlmostEqualTo(XYZ.BasisY) ||
                                             !transformForCurrentFamily.BasisZ.IsAlmostEqualTo(XYZ.BasisZ);
                        if (isNotIdentity)
                        {
                            // Select is lazy: this mapping and the Z flattening below are composed
                            // and run only when ToList materializes the points.
                            polyline = polyline.Select(a => transformForCurrentFamily.OfPoint(a));
                        }
                    }

                    polyline = polyline.Select(a => new XYZ(a.X, a.Y, pointOnPath));
                    curve = HermiteSpline.Create(polyline.ToList(), false);
                }

                curveOfProfile.Append(curve);
            }

            return curveOfProfile;
        }

        #endregion

        #region Трансорфмирует профиль в начало координат 30.01.2024
        /// <summary>
        /// Builds a frame whose origin is newOrigin projected onto the plane and whose Z axis is
        /// the plane normal, then maps every curve by transformForCurrentFamily, projects it onto
        /// the plane and expresses it in that frame through the inverse. The profile thus ends up
        /// in local XY around the origin with local Z near zero, and the nesting of the
        /// CurveArrArray is kept.
        /// </summary>
        public static CurveArrArray TransformToXYOrigin(CurveArrArray profile, XYZ newOrigin, Plane plane, Transform transformForCurrentFamily)
        {
            var newProfile = new CurveArrArray();
            var transform = Transform.Identity; // новая трансформация
            // Projecting the origin first keeps it in the plane; an origin off the plane would
            // give every projected point the same non-zero local Z.
            newOrigin = ProjectPointOnPlane(plane, newOrigin);
            transform.Origin = newOrigin;
            var normal = plane.Normal;
            var basisX = XYZ.BasisX;
            var basisY = XYZ.BasisY;
            // When the normal is +Z or -Z, world X and Y are kept.
            if (!normal.IsAlmostEqualTo(XYZ.BasisZ) && !normal.IsAlmostEqualTo(-XYZ.BasisZ))
            {
                // X is horizontal because it is perpendicular to both the normal and world Z.
                // Example: normal (1,0,0) gives basisX (0,1,0) and basisY = normal × basisX =
                // (0,0,1), so local X runs along world Y and local Y along world Z.
                basisX = normal.CrossProduct(-XYZ.BasisZ).Normalize();
                basisY = normal.CrossProduct(basisX).Normalize();
            }

            transform.BasisX = basisX;
            transform.BasisY = basisY;
            // With the normal as BasisZ and the origin on the plane, a point's local Z after the
            // inverse is its signed distance from the plane along the normal.
            transform.BasisZ = normal;
            foreach (CurveArray item in profile)
            {
                var curveArray = new CurveArray();
                foreach (Curve curve in item)
                {
                    Curve newCurve = null;
                    if (curve is Line line)
                    {
                        XYZ pointStart = line.GetEndPoint(0);
                        XYZ pointEnd = line.GetEndPoint(1);

                        XYZ p_pointStart = pointStart;
                        XYZ p_pointEnd = pointEnd;
                        if (transformForCurrentFamily != null)
                        {
                            bool isNotIdentity = !transformForCurrentFamily.Origin.IsAlmostEqualTo(XYZ.Zero) ||
                                                 !transformForCurrentFamily.BasisX.IsAlmostEqualTo(XYZ.BasisX) ||
                                                 !transformForCurrentFamily.BasisY.IsAlmostEqualTo(XYZ.BasisY) ||
                                                 !transformForCurrentFamily.BasisZ.IsAlmostEqualTo(XYZ.BasisZ);
                            if (isNotIdentity)
                            {
                                p_pointStart = transformForCurrentFamily.OfPoint(p_pointStart);
                                p_pointEnd = transformForCurrentFamily.OfPoint(p_pointEnd);
                            }
                        }
                        // Points are first moved by the family transform and only then dropped
                        // perpendicularly onto plane, so plane is taken to be in the transformed
                        // coordinates.
                        p_pointStart = ProjectPointOnPlane(plane, p_pointStart);
                        p_pointEnd = ProjectPointOnPlane(plane, p_pointEnd);

                        // The inverse takes world points into the frame: the projected newOrigin
                        // maps to (0,0,0) and points on the plane get local Z close to 0.
                        p_pointStart = transform.Inverse.OfPoint(p_pointStart);
                        p_pointEnd = transform.Inverse.OfPoint(p_pointEnd);
                        newCurve = Line.CreateBound(p_pointStart, p_pointEnd);
                    }
                    else
                    {
                        IEnumerable<XYZ> polyline = curve.Tessellate();
                        if (transformForCurrentFamily != null)
                        {
                            bool isNotIdentity = !transformForCurrentFamily.Origin.IsAlmostEqualTo(XYZ.Zero) ||
                                                 !transformForCurrentFamily.BasisX.IsAlmostEqualTo(XYZ.BasisX) ||
                                                 !transformForCurrentFamily.BasisY.IsAlmostEqualTo(XYZ.BasisY) ||
                                                 !transformForCurrentFamily.BasisZ.IsAlmostEqualTo(XYZ.BasisZ);
                            if (isNotIdentity)
                            {
                                polyline = polyline.Select(a => transformForCurrentFamily.OfPoint(a));
                            }
                        }
                        // Projection and inverse mapping are chained onto the lazy sequence after
                        // the family transform and run in that order when ToList is called below.
                        polyline = polyline.Select(a => ProjectPointOnPlane(plane, a));
                        polyline = polyline.Select(a => transform.Inverse.OfPoint(a));

                        newCurve = HermiteSpline.Create(polyline.ToList(), false);
                    }

                    curveArray.Append(newCurve);
                }

                newProfile.Append(curveArray);
            }
            return newProfile;
        }
        /// <summary>
        /// Возвращает точку заданную на указанной плоскости
        /// </summary>
        public static XYZ ProjectPointOnPlane(Plane targetPlane, XYZ targetPoint)
        {
            XYZ newPoint = null;

            // Plane.Project gives the UV coordinates of the closest point in the plane's XVec/YVec
            // basis plus the distance, which is discarded; rebuilding Origin + U·XVec + V·YVec
            // yields the foot of the perpendicular. Example: plane through (0,0,3) with XVec X and
            // YVec Y, point (1,2,7) gives UV (1,2) and result (1,2,3).
            targetPlane.Project(targetPoint, out UV newUV, out double _);
            newPoint = targetPlane.Origin + (newUV.U * targetPlane.XVec) + (newUV.V * targetPlane.YVec);

            return newPoint;
        }
        #endregion

        #region Трансформация плоскости
        /// <summary>
        /// Возвращает трансформированную плоскость
        /// </summary>
        public static Plane TransformPlane(Plane plane, Transform transformForCurrentFamily)
        {
            Plane p_plane;
            Plane newPlane = null;
            // A null or near-identity transform returns the same Plane object. Otherwise the
            // origin is mapped as a point, with translation, and XVec and YVec as vectors, without
            // it, and a new plane is built from them, so its normal follows the rotated basis.
            if (transformForCurrentFamily == null)
            {
                p_plane = plane;
            }
            else
            {
                bool isIdentity = transformForCurrentFamily.Origin.IsAlmostEqualTo(XYZ.Zero) &&
                                  transformForCurrentFamily.BasisX.IsAlmostEqualTo(XYZ.BasisX) &&
                                  transformForCurrentFamily.BasisY.IsAlmostEqualTo(XYZ.BasisY) &&
                                  transformForCurrentFamily.BasisZ.IsAlmostEqualTo(XYZ.BasisZ);
                if (isIdentity)
                {
                    p_plane = plane;
                }
                else
                {
                    XYZ origin = plane.Origin;
                    XYZ xVec = plane.XVec;
                    XYZ yVec = plane.YVec;

                    newPlane = Plane.CreateByOriginAndBasis(transformForCurrentFamily.OfPoint(origin),
                        transformForCurrentFamily.OfVector(xVec), transformForCurrentFamily.OfVector(yVec));

                    p_plane = newPlane;
                }
            }

            return p_plane;
        }
        #endregion

        #region Трансформация кривых
        /// <summary>
        /// Трансформирует кривую
        /// </summary>
        public static Curve TransformCurve(Curve curve, Transform transformForCurrentFamily)
        {
            Curve transformCurve = null;

            // Unlike the collection overloads, a null or identity transform still yields a Clone,
            // so the caller always gets a curve it can change without touching the input.
            if (transformForCurrentFamily == null)
            {
                transformCurve = curve.Clone();
            }
            else
            {
                bool isIdentity = transformForCurrentFamily.Origin.IsAlmostEqualTo(XYZ.Zero) &&
                                  transformForCurrentFamily.BasisX.IsAlmostEqualTo(XYZ.BasisX) &&
                                  transformForCurrentFamily.BasisY.IsAlmostEqualTo(XYZ.BasisY) &&
                                  transformForCurrentFamily.BasisZ.IsAlmostEqualTo(XYZ.BasisZ);

                if (isIdentity)
                {
                    transformCurve = curve.Clone();
                }
                else
                {
                    // Lines stay exact because an affine transform maps a line to a line; any
                    // other curve is tessellated and rebuilt as a HermiteSpline through the
                    // transformed points.
                    if (curve is Line line)
                    {
                        XYZ pointStart = line.GetEndPoint(0);
                        XYZ pointEnd = line.GetEndPoint(1);

                        transformCurve = Line.CreateBound(transformForCurrentFamily.OfPoint(pointStart),
                            transformForCurrentFamily.OfPoint(pointEnd));
                    }
                    else
                    {
                        var polyline = curve.Tessellate().Select(a => transformForCurrentFamily.OfPoint(a));

                        transformCurve = HermiteSpline.Create(polyline.ToList(), false);
                    }
                }
            }

            return transformCurve;
        }

        /// <summary>
        /// Трансформирует кривую в простой массиве кривых
        /// </summary>
        public static CurveArray TransformCurve(CurveArray curveArray, Transform transformForCurrentFamily)
        {
            // For a null or identity transform the input array itself is returned, so changes to
            // the result reach the caller's array; otherwise a new array of rebuilt curves comes
            // back in the input's order. resultCurveArray is filled only in that second branch.
            CurveArray transformCurve = null;
            var resultCurveArray = new CurveArray();

            if (transformForCurrentFamily == null)
            {
                transformCurve = curveArray;
            }
            else
            {
                bool isIdentity = transformForCurrentFamily.Origin.IsAlmostEqualTo(XYZ.Zero) &&
                                  transformForCurrentFamily.BasisX.IsAlmostEqualTo(XYZ.BasisX) &&
                                  transformForCurrentFamily.BasisY.IsAlmostEqualTo(XYZ.BasisY) &&
                                  transformForCurrentFamily.BasisZ.IsAlmostEqualTo(XYZ.BasisZ);

                if (isIdentity)
                {
                    transformCurve = curveArray;
                }
                else
                {
                    foreach (Curve curve in curveArray)
                    {
                        Curve newCurve = null;

                        if (curve is Line line)
                        {
                            XYZ pointStart = line.GetEndPoint(0);
                            XYZ pointEnd = line.GetEndPoint(1);

                            newCurve = Line.CreateBound(transformForCurrentFamily.OfPoint(pointStart),
                                transformForCurrentFamily.OfPoint(pointEnd));
                        }
                        else
                        {
                            var polyline = curve.Tessellate().Select(a => transformForCurrentFamily.OfPoint(a));

                            newCurve = HermiteSpline.Create(polyline.ToList(), false);
                        }

                        resultCurveArray.Append(newCurve);
                    }

                    transformCurve = resultCurveArray;
                }
            }

            return transformCurve;
        }

        /// <summary>
        /// Трансформирует кривую в двойном массиве кривых
        /// </summary>
        public static CurveArrArray TransformCurve(CurveArrArray curveArrArray, Transform transformForCurrentFamily)
        {
            // Same rule as the CurveArray overload, one level deeper: the input object comes back
            // for null or identity, and otherwise each inner array is rebuilt into a new inner
            // array so the nesting and order are kept.
            CurveArrArray transformCurve = null;
            var resultCurveArray = new CurveArrArray();

            if (transformForCurrentFamily == null)
            {
                transformCurve = curveArrArray;
            }
            else
            {
                bool isIdentity = transformForCurrentFamily.Origin.IsAlmostEqualTo(XYZ.Zero) &&
                                  transformForCurrentFamily.BasisX.IsAlmostEqualTo(XYZ.BasisX) &&
                                  transformForCurrentFamily.BasisY.IsAlmostEqualTo(XYZ.BasisY) &&
                                  transformForCurrentFamily.BasisZ.IsAlmostEqualTo(XYZ.BasisZ);

                if (isIdentity)
                {
                    transformCurve = curveArrArray;
                }
                else
                {
                    foreach (CurveArray item in curveArrArray)
                    {
                        var curveArray = new CurveArray();
                        foreach (Curve curve in item)
                        {
                            Curve newCurve = null;

                            if (curve is Line line)
                            {
                                XYZ pointStart = line.GetEndPoint(0);
                                XYZ pointEnd = line.GetEndPoint(1);

                                newCurve = Line.CreateBound(transformForCurrentFamily.OfPoint(pointStart),
                                    transformForCurrentFamily.OfPoint(pointEnd));
                            }
                            else
                            {
                                var polyline = curve.Tessellate().Select(a => transformForCurrentFamily.OfPoint(a));

                                newCurve = HermiteSpline.Create(polyline.ToList(), false);
                            }

                            curveArray.Append(newCurve);
                        }

                        resultCurveArray.Append(curveArray);
                    }

                    transformCurve = resultCurveArray;
                }
            }

            return transformCurve;
        }
        /// <summary>
        /// Трансформирует кривые, расположенные в лупах
        /// </summary>
        public static List<CurveLoop> TransformCurve(List<CurveLoop> curveLoops, Transform transformForCurrentFamily)
        {
            // The input list is returned as is for null or identity; otherwise each loop is
            // rebuilt curve by curve into a new CurveLoop.
            List<CurveLoop> transformCurve = null;
            var resultCurveLoops = new List<CurveLoop>();

            if (transformForCurrentFamily == null)
            {
                transformCurve = curveLoops;
            }
            else
            {
                bool isIdentity = transformForCurrentFamily.Origin.IsAlmostEqualTo(XYZ.Zero) &&
                                  transformForCurrentFamily.BasisX.IsAlmostEqualTo(XYZ.BasisX) &&
                                  transformForCurrentFamily.BasisY.IsAlmostEqualTo(XYZ.BasisY) &&
                                  transformForCurrentFamily.BasisZ.IsAlmostEqualTo(XYZ.BasisZ);

                if (isIdentity)
                {
                    transformCurve = curveLoops;
                }
                else
                {
                    foreach (CurveLoop item in curveLoops)
                    {
                        var curveArray = new CurveLoop();
                        foreach (Curve curve in item)
                        {
                            Curve newCurve = null;

                            if (curve is Line line)
                            {
                                XYZ pointStart = line.GetEndPoint(0);
                                XYZ pointEnd = line.GetEndPoint(1);

                                newCurve = Line.CreateBound(transformForCurrentFamily.OfPoint(pointStart),
                                    transformForCurrentFamily.OfPoint(pointEnd));
                            }
                            else
                            {
                                var polyline = curve.Tessellate().Select(a => transformForCurrentFamily.OfPoint(a));

                                newCurve = HermiteSpline.Create(polyline.ToList(), false);
                            }

                            // Curves are appended in the loop's own order, which CurveLoop.Append
                            // needs because it accepts only a curve that starts where the previous
                            // one ends.
                            curveArray.Append(newCurve);
                        }

                        resultCurveLoops.Add(curveArray);
                    }

                    transformCurve = resultCurveLoops;
                }
            }

            return transformCurve;
        }
        #endregion
    }
}
