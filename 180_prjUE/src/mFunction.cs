/*
 * Static Revit geometry helpers that read face edge loops, draw curves as model lines, and unroll
 * points and curves onto a straight developed axis along a base path in plan. On that axis X is
 * the distance from the path start plus an offset, and Z is kept. Arc, Hermite spline and ellipse
 * paths each get their own length measure, and the sub-arc, projection and rectangle builders turn
 * those lengths back into plan points. Point comparison, rounding and axis-swap helpers support
 * all of these. The only shared state is AllowableGap, parsed once when the class is first used.
 * Methods that create model curves or sketch planes change the document, so they need a
 * transaction the caller has open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using System.Xml.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using System.Linq;
using System.IO.Compression;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.IO;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;

using System.Windows;

using System.Windows.Controls;

using System.Globalization;
using Autodesk.Revit.DB.Plumbing;

using Application = Autodesk.Revit.ApplicationServices.Application;


using Autodesk.Revit.UI.Events;

using static MultiLan.MultiLan;
using Autodesk.Revit.Creation;

using Document = Autodesk.Revit.DB.Document;
using Autodesk.Revit.Exceptions;

namespace prjUE
{
    /// <summary>
    /// Every member is static; ZUp, Z0, CurveUp, CurveYZChange and ListOfCurvToCurveLoop are
    /// extension methods, so they can be called directly on XYZ, Curve or List&lt;Curve&gt; values.
    /// </summary>
    public static class mFunction
    {
        /// <summary>
        /// Callback signature that receives a Transaction together with a TransactionGroup.
        /// </summary>
        public delegate void delegSub(Autodesk.Revit.DB.Transaction TransTemp, Autodesk.Revit.DB.TransactionGroup GroupTrans);


        static char cdsAllowableGap = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];

        public static double AllowableGap = Convert.ToDouble(ReplaceValue(clReestrParam.GetValue("AllowableGap", @"SOFTWARE\IT\", "1.64042")));



        /// <summary>
        /// Returns the edge loops of the solid face the reference points at, longest loop first.
        /// Each face is matched by comparing stable representation strings, because the picked
        /// reference and the face references are separate objects. Only Solid objects directly
        /// under the geometry element are searched, so faces inside GeometryInstance objects are
        /// not found. With no match the list is empty.
        /// </summary>
        public static List<CurveLoop> GetCrvls(Document doc, Autodesk.Revit.DB.Reference refer)
        {
            List<CurveLoop> ListCurveLoops = new List<CurveLoop>();
            List<CurveLoop> ListCurveLoopsResult;

            var curvEl = doc.GetElement(refer.ElementId);
            Autodesk.Revit.DB.Options OPTIONS = new Options();
            // ComputeReferences must be on, otherwise Face.Reference is null and no face could
            // match.
            OPTIONS.ComputeReferences = true;
            OPTIONS.View = doc.ActiveView;
            GeometryElement GE = curvEl.get_Geometry(OPTIONS);
            string referStable = refer.ConvertToStableRepresentation(doc);
            foreach (GeometryObject geObject in GE)
            {
                if (geObject is Solid)
                {
                    foreach (Face fac in ((Solid)geObject).Faces)
                    {
                        var b = fac.Reference;
                        if (!(b is null))
                        {
                            if (b.ConvertToStableRepresentation(doc).Equals(referStable))
                            {
                                foreach (Autodesk.Revit.DB.CurveLoop cl in fac.GetEdgesAsCurveLoops())
                                {
                                    ListCurveLoops.Add(cl);
                                }
                            }


                        }
                    }

                }
            }




            // Sorted by total loop length, descending, so a caller taking index 0 gets the longest
            // loop; ties keep the order in which faces were visited, since OrderByDescending is
            // stable.
            ListCurveLoopsResult = ListCurveLoops.OrderByDescending(f => f.GetExactLength()).ToList();
            ListCurveLoops = ListCurveLoopsResult;


            return ListCurveLoops;
        }



        /// <summary>
        /// Flattens the loops into one list, loop by loop and in each loop's own curve order, so
        /// the boundaries between loops are no longer marked.
        /// </summary>
        public static List<Curve> ListOfCurveLoopsToListOfCurve(List<CurveLoop> crvls)
        {
            List<Curve> ListOfCurve = new List<Curve>();

            foreach (CurveLoop crvl in crvls)
            {
                ListOfCurve.AddRange(crvl.ToList());
            }



            return ListOfCurve;
        }


        /// <summary>
        /// Draws a curve as model curves and returns the ids created. A HermiteSpline is replaced
        /// by straight chords between its tessellation points, one model curve each; any other
        /// curve is drawn as itself. Each sketch plane is pl when given, otherwise the plane
        /// GetCurveNormal derives for the curve. Failures are swallowed, so a piece that cannot be
        /// made is simply absent, and an empty list means nothing was drawn.
        /// </summary>
        public static List<Autodesk.Revit.DB.ElementId> DrawCurveInAnyPlan(Document doc, Curve crv, bool bDrawDirection = false, Plane pl = null)
        {


            List<Autodesk.Revit.DB.ElementId> ElIds = new List<Autodesk.Revit.DB.ElementId>();

            if (crv.GetType() == typeof(HermiteSpline))
            {

                // Runs for i = 0..Count-2, pairing point i with point i+1, e.g. 5 tessellation
                // points give 4 chords.
                for (int i = 0, loopTo = crv.Tessellate().Count - 2; i <= loopTo; i++)
                {
                    // Each chord has its own try block, so a chord that Line.CreateBound rejects
                    // as too short, or that does not lie in the chosen plane, skips only that
                    // chord.
                    try
                    {
                        var vv = Line.CreateBound(crv.Tessellate()[i], crv.Tessellate()[i + 1]);
                        var lu = (Line)vv.CreateOffset(1d, new XYZ(default, default, 1d));

                        //draw model curve
                        Plane j;


                        // The normal comes from the whole spline, not from the chord, so all
                        // chords share one plane orientation; a new SketchPlane is still created
                        // for each chord at that chord's origin.
                        j = Plane.CreateByNormalAndOrigin(GetCurveNormal(crv), vv.Origin);
                        if (!(pl is null))
                            j = pl;
                        var sk = SketchPlane.Create(doc, j);
                        var mc = doc.Create.NewModelCurve(vv, sk);
                        ElIds.Add(mc.Id);
                        // The source curve's graphics style is copied only when its
                        // GraphicsStyleId resolves to an element in this document; otherwise the
                        // model curve keeps its default line style.
                        if (!(doc.GetElement(crv.GraphicsStyleId) is null))

                            mc.LineStyle = doc.GetElement(crv.GraphicsStyleId);




                    }
                    catch (Exception)
                    {
                    }
                }




                return ElIds;
            }


            else
            {

                try
                {
                    var vv = Line.CreateBound(crv.GetEndPoint(0), crv.GetEndPoint(1));
                    var lu = (Line)vv.CreateOffset(1d, new XYZ(default, default, 1d));

                    //draw model curve
                    Plane j;


                    j = Plane.CreateByNormalAndOrigin(GetCurveNormal(crv), vv.Origin);
                    if (!(pl is null))
                        j = pl;
                    var sk = SketchPlane.Create(doc, j);
                    // Unlike the spline branch, the original curve is drawn rather than the chord
                    // vv, so arcs keep their shape; vv only supplies the plane origin, the curve's
                    // start point.
                    var mc = doc.Create.NewModelCurve(crv, sk);

                    ElIds.Add(mc.Id);

                    if (!(doc.GetElement(crv.GraphicsStyleId) is null))
                        mc.LineStyle = doc.GetElement(crv.GraphicsStyleId);



                }
                catch (Exception)
                {
                }
                // Direction markers: a radius 1.5 circle at the start and a radius 0.5 circle at
                // the end, drawn flat through DrawCurveHorizontal. Their ids are not added to
                // ElIds, and they are drawn even when the main curve failed above.
                if(bDrawDirection)
                {
                    var OrtX = new XYZ(1, 0, 0);
                    var OrtY = new XYZ(0, 1, 0);
                    double RadS = 0.5;
                    double Rad = 1.5;

                    // Each circle is built as two arcs, 1° to 10° and 10° to 361°, which together
                    // sweep one full turn; Arc.Create takes radians, hence GradToRad.
                    var arc10 = Arc.Create(crv.GetEndPoint(0), Rad, GradToRad(1), GradToRad(10), OrtX, OrtY);
                    var arc361 = Arc.Create(crv.GetEndPoint(0), Rad, GradToRad(10), GradToRad(361), OrtX, OrtY);
                    DrawCurveHorizontal(doc, arc10);
                    DrawCurveHorizontal(doc, arc361);

                    var arc10_s = Arc.Create(crv.GetEndPoint(1), RadS, GradToRad(1), GradToRad(10), OrtX, OrtY);
                    var arc361_s = Arc.Create(crv.GetEndPoint(1), RadS, GradToRad(10), GradToRad(361), OrtX, OrtY);
                    DrawCurveHorizontal(doc, arc10_s);
                    DrawCurveHorizontal(doc, arc361_s);
                }







                return ElIds;
            }



        }




        /// <summary>
        /// Draws crv on the horizontal sketch plane through its start point, or on pl when given.
        /// The curve must lie in that plane or NewModelCurve throws. The created element's id is
        /// not returned.
        /// </summary>
        public static void DrawCurveHorizontal(Document doc, Curve crv, Plane pl = null)
        {



            //draw model curve

            var j = Plane.CreateByNormalAndOrigin(new XYZ(0, 0, 1), crv.GetEndPoint(0));
            if (!(pl is null))
                j = pl;
            var sk = SketchPlane.Create(doc, j);
            var mc = doc.Create.NewModelCurve(crv, sk);



        }

        /// <summary>
        /// Uses the plane of constant X through the curve's start (normal along global X); only
        /// curves lying in that plane can be drawn here.
        /// </summary>
        public static void DrawCurveVertical(Document doc, Curve crv)
        {



            //draw model curve


            var j = Plane.CreateByNormalAndOrigin(new XYZ(1, 0, 0), crv.GetEndPoint(0));
            var sk = SketchPlane.Create(doc, j);
            var mc = doc.Create.NewModelCurve(crv, sk);



        }


        /// <summary>
        /// Derives a normal for the plane containing the curve from its tessellation, by crossing
        /// the first-to-last chord with a second direction.
        /// </summary>
        private static XYZ GetCurveNormal(Curve curve)
        {
            // Get the data we need to set the normal direction

            double zeroLengthTolerance = 1e-9;
            var pointsArray = curve.Tessellate();

            int pointsCount = pointsArray.Count;
            var firstPoint = pointsArray[0];
            var lastPoint = pointsArray[pointsCount - 1];
            var globalDirectionOfCurve = lastPoint - firstPoint;

            // Attempt to find a calculated normal and opposite vector
            XYZ oppositeVector = null;
            // Example: chord (3,4,0) has X/Y content, so it is crossed with BasisZ, giving
            // (4,-3,0), normalised to (0.8,-0.6,0): a horizontal normal, hence a vertical plane
            // through the line. A vertical chord (0,0,5) is crossed with BasisY instead and yields
            // (-1,0,0).
            if (pointsCount == 2) //special case of a straight line with 2 points
            {
                // The normal is either the vector in global Z or 
                // the vector in global Y, whichever is perpendicular to the 
                // curve direction.
                double straightLineTest = Math.Abs(globalDirectionOfCurve.X) + Math.Abs(globalDirectionOfCurve.Y);

                XYZ globalDirectionWhichIsNotParallelToLine = (straightLineTest > zeroLengthTolerance)
                    ? XYZ.BasisZ
                    : XYZ.BasisY;

                oppositeVector = globalDirectionOfCurve.CrossProduct(globalDirectionWhichIsNotParallelToLine).Normalize();
            }
            else // More than 2 points, can determine a cross product from the middle sections of the line.
            {
                // The first interior point off the chord gives a non-zero cross product, the
                // normal of the curve's plane. If every interior point is collinear with the
                // chord, the loop ends on a zero-length vector, which is returned unnormalised.
                // The same happens for a closed curve whose first and last points coincide, since
                // its chord is zero.
                for (int pointIndex = 1; pointIndex < pointsCount - 1; pointIndex++)
                {
                    var iteratorCurvedVector = pointsArray[pointIndex] - firstPoint;
                    oppositeVector = globalDirectionOfCurve.CrossProduct(iteratorCurvedVector);
                    if (!oppositeVector.IsZeroLength())
                    {
                        oppositeVector = oppositeVector.Normalize();
                        break;
                    }
                }
            }

            return oppositeVector;
        }
        /// <summary>
        /// Returns the segment from p straight up by OffsZ; a negative OffsZ points down, and zero
        /// makes Line.CreateBound throw.
        /// </summary>
        public static Line CreateVerticalLine(XYZ p, double OffsZ = 10)
        {
            var p1 = new XYZ(p.X, p.Y, p.Z + OffsZ);
            return Line.CreateBound(p, p1);
        }




        /// <summary>
        /// HermiteSpline to Line
        /// </summary>
        /// <param name="hs"></param>
        /// <returns></returns>
        public static Curve SplineToCurves(Curve hs)
        {
            // Only the exact HermiteSpline type is replaced, by the straight chord between its end
            // points; every other curve is returned as the same instance.
            if (hs.GetType() == typeof(HermiteSpline))
                return Line.CreateBound(hs.GetEndPoint(0), hs.GetEndPoint(1));
            else
            {
                return hs;
            }

        }
        /// <summary>
        /// HermiteSpline to Line
        /// </summary>
        /// <param name="lCrvs"></param>
        /// <returns></returns>
        public static List<Curve> SplineToCurves(List<Curve> lCrvs)
        {
            // The list is changed in place, and the same list object is returned.
            for (int i = 0, loopTo = lCrvs.Count - 1; i <= loopTo; i++)
                lCrvs[i] = SplineToCurves(lCrvs[i]);

            return lCrvs;
        }


        /// <summary>
        /// Returns the distinct type names of the detail-item family named sName, compared with ==,
        /// so case and spacing must match exactly.
        /// </summary>
        public static List<string> GetListOffDetailItems(Document doc, string sName)
        {

            var pf = new ElementClassFilter(typeof(Family));
            var fc = new FilteredElementCollector(doc);

            fc.WherePasses(pf);
            var lsFamily = fc.ToList().Cast<Family>().ToList();

            // Families are matched by the built-in Detail Items category. null is returned, not an
            // empty list, when no family has the given name.
            var ls = lsFamily.Where(f => !(f.FamilyCategory is null) && f.FamilyCategory.Id.Equals(new ElementId(BuiltInCategory.OST_DetailComponents))).ToList();
            var lcrv = ls.Where(f => f.Name == sName);
            if (lcrv.Any())

            {
                // Type ids are resolved to element names, and Distinct drops repeated names.
                var lascrvf = lcrv.SelectMany(f => f.GetFamilySymbolIds()).ToList().Select(f => doc.GetElement(f).Name).Distinct().ToList();
                return lascrvf;
            }

            else

            {
                return null;
            }

        }
        /// <summary>
        /// Unrolls curve c onto the developed axis of path crvZ0: each sample becomes (distance
        /// along crvZ0 from its start + StartX, 0, original Z). Example: crvZ0 from (0,0,0) to
        /// (10,0,0), StartX 100 and c from (2,0,5) to (6,0,7) give the line (102,0,5)-(106,0,7).
        /// Null is returned when the two mapped ends are shorter than the short curve tolerance, or
        /// equal at 3 digits when CheckIsOnePoint is set.
        /// </summary>
        public static Curve PointsFromCrvToLn(Document doc, Curve c, Curve crvZ0, double StartX, bool CheckIsOnePoint = false)
        {
            var line = new List<XYZ>();

            line.Add(c.GetEndPoint(0));
            line.Add(c.GetEndPoint(1));
            // For an arc a middle tessellation sample is added as the third point. Count/2 is
            // rounded to even, e.g. 9 points give 4.5, which becomes index 4.
            if (c.IsCyclic)
                line.Add(c.Tessellate()[checked((int)Math.Round(c.Tessellate().Count / 2d))]);

            // A HermiteSpline discards the end points collected above and uses its control points
            // instead, so the result is rebuilt through mapped control points.
            if (c.GetType() == typeof(HermiteSpline))
            {
                line.Clear();
                var hm = (HermiteSpline)c;
                line = (List<XYZ>)hm.ControlPoints;
            }

            var r = new List<XYZ>();
            double a0 = default;
            double a = default;

            for (int i = 0, loopTo = line.Count - 1; i <= loopTo; i++)
            {
                if (i > line.Count - 1)
                    continue;

                var IsOk = true;

                // A point matching the path start to 8 digits in plan maps to distance 0 directly,
                // without any length calculation.
                if (!XYCompare(Z0(crvZ0.GetEndPoint(0)), Z0(line[i]), 8, false, 0.01D))
                {

                    if (crvZ0.IsCyclic == false)
                    {
                        // For a non-cyclic, non-spline path the distance is the straight plan
                        // distance from its first tessellation point. That equals the length along
                        // the path only when the point lies on that straight path.
                        if (mGeometricG.NiC(crvZ0).isHermiteSpline() == false)
                            a0 = crvZ0.Tessellate()[0].DistanceTo(Z0(line[i]));
                        else
                        {
                            a0 = CreateHermitSplineFromStart(line[i], crvZ0);
                        }
                    }



                    else




                    {

                        // Cyclic paths: arcs use CreateArcLengthFromStart and ellipses use
                        // mGeometricG.TryArcLength; the trimmed curve that the second call hands
                        // back is not used.
                        if (mGeometricG.NiC(crvZ0).isEllipse() == false)
                        {

                            try
                            {
                                a0 = CreateArcLengthFromStart(line[i], (Arc)crvZ0);

                            }
                            catch (Exception)
                            {
                                // A point whose arc length cannot be computed is left out of r
                                // rather than aborting the whole curve.
                                IsOk = false;

                            }



                        }

                        else
                        {
                            iCurve crvTrimmed = null;
                            a0 = mGeometricG.TryArcLength(doc, line[i], mGeometricG.NiC(crvZ0), ref crvTrimmed);


                        }




                    }
                }
                else
                {
                    a0 = 0d;
                }
                if (IsOk)
                {
                    // Y stays 0 because a is never assigned, so every mapped point lies in the XZ
                    // plane.
                    a0 = a0 + StartX;
                    r.Add(new XYZ(a0, a, line[i].Z));
                }

            }


            // Result shape: a spline stays a spline through the distinct mapped points, and an arc
            // over a non-cyclic path stays an arc through start, end and middle. Every other
            // combination, including an arc over an arc path, becomes the straight line r[0]-r[1].
            if (c.GetType() == typeof(HermiteSpline))
                return HermiteSpline.Create(r.Distinct().ToList(), false);
            else
                                        if (c.IsCyclic & !crvZ0.IsCyclic)
                return Arc.Create(r[0], r[1], r[2]);
            else
            {

                if (CheckIsOnePoint)
                    if (XYZCompare(r[0], r[1], 3)) return null;

                // Ends closer than Revit's ShortCurveTolerance cannot form a Line, so null is
                // returned instead of letting CreateBound throw.
                if (r[0].DistanceTo(r[1]) < doc.Application.ShortCurveTolerance)
                    return null;
                return Line.CreateBound(r[0], r[1]);
            }
        }


        /// <summary>
        /// Applies the same distance-along-path mapping as PointsFromCrvToLn to each clXYZEarth
        /// point, keeping input order, Z and the isOnEarth flag. Here there is no ellipse branch
        /// and no per-point catch: a cyclic path must be an Arc for the cast, and an error from
        /// CreateArcLengthFromStart reaches the caller.
        /// </summary>
        public static List<clXYZEarth> SortListPointsByCurve(Document doc, List<clXYZEarth> ip, Curve crvZ0, double StartX, bool CheckIsOnePoint = false)
        {
            var ipR = new List<clXYZEarth>();

            double a0 = default;
            

            for (int i = 0, loopTo = ip.Count - 1; i <= loopTo; i++)
            {
                if (i > ip.Count - 1)
                    continue;
                if (!XYCompare(Z0(crvZ0.GetEndPoint(0)), Z0(ip[i].p), 8, false, 0.01D))
                {

                    if (crvZ0.IsCyclic == false)
                    {
                        if (mGeometricG.NiC(crvZ0).isHermiteSpline() == false)
                            a0 = crvZ0.Tessellate()[0].DistanceTo(Z0(ip[i].p));
                        else
                        {
                            a0 = CreateHermitSplineFromStart(ip[i].p, crvZ0);
                        }
                    }
                    else

                    {
                        a0 = CreateArcLengthFromStart(ip[i].p, (Arc)crvZ0);
                    }
                }
                else
                {
                    a0 = 0d;
                }

                a0 = a0 + StartX;

                var p = new clXYZEarth(new XYZ(a0, 0, ip[i].p.Z), ip[i].isOnEarth);
                ipR.Add(p);
            }


            return ipR;
        }


        /// <summary>
        /// Measures the length along spline path crvz0 from its start to ipt in plan. It rebuilds a
        /// HermiteSpline through the path's tessellation points up to the target and returns that
        /// spline's length, so the value follows the curve shape rather than the chord.
        /// </summary>
        public static double CreateHermitSplineFromStart(XYZ ipt, Curve crvz0)
        {

            var ipX = Z0(ipt);
            var tess = (List<XYZ>)(crvz0.Tessellate());
            int indx = -1;
            // The nearest-point search compares each exact distance with minlen, the rounded
            // previous best, which starts at the rounded path length. Example: a best of 4.6
            // stores 5, so 4.4 still replaces it; after 4.4 stores 4, a later 4.2 does not. If no
            // distance is below the starting value, indx stays -1.
            var minlen = checked((int)Math.Round(crvz0.Length));

            for (int v = 1, loopTo = tess.Count - 1; v <= loopTo; v++)
            {
                // A tessellation point equal to the target at 3 digits in plan ends the search at
                // once, and the spline through tess[0..v] gives the length.
                if (XYCompare(tess[v], ipX, 3, false, 0.01))
                {
                    var ip2 = new XYZ[(v + 1)];
                    tess.CopyTo(0, ip2, 0, v + 1);
                    var crv = HermiteSpline.Create(ip2.ToList(), false);
                    return crv.Length;
                }

                var l1 = tess[v].DistanceTo(ipX);
                if (l1 < minlen)
                {
                    minlen = checked((int)Math.Round(l1));
                    indx = v;
                }
            }

            // Checked after the scan, which starts at index 1, so a target at the path start
            // returns 0 here.
            if (XYCompare(crvz0.GetEndPoint(0), ipX, 3, false, 0.01))
            {

                return 0d;
            }

            // Otherwise the nearest point tess[indx] is replaced by the target when the previous
            // neighbour is nearer, or when indx is the first or last point. Example: indx 4 with
            // ipX nearer tess[3] than tess[5] gives five points, tess[0..3] plus ipX.
            if (indx == 0 || indx == tess.Count - 1 || ipX.DistanceTo(tess[indx - 1]) < ipX.DistanceTo(tess[indx + 1]))
            {
                var ip1 = new XYZ[(indx + 1)];
                tess.CopyTo(0, ip1, 0, indx);
                ip1[indx] = ipX;

                var crv = HermiteSpline.Create(ip1.ToList(), false);
                return crv.Length;
            }

            else
            {
                // When the next neighbour is nearer, tess[indx] is kept and ipX is appended after
                // it, giving indx + 2 points.
                var ip2 = new XYZ[(indx + 1 + 1)];
                tess.CopyTo(0, ip2, 0, indx + 1);
                ip2[indx + 1] = ipX;

                var crv = HermiteSpline.Create(ip2.ToList(), false);
                return crv.Length;
            }






        }
        /// <summary>
        /// Single-point form of the mapping: returns (distance along crvZ0 from its start, 0, p.Z).
        /// A cyclic path is cast to Arc, and any other path is measured as a straight plan
        /// distance; no StartX is added and there is no spline branch.
        /// </summary>
        public static XYZ PointFromCrvToLn(Curve crvZ0, XYZ p)
        {
            double a;
            if (!XYCompare(Z0(crvZ0.GetEndPoint(0)), Z0(p), 8, false, 0.01D))
            {
                if (crvZ0.IsCyclic == false)
                    a = crvZ0.Tessellate()[0].DistanceTo(Z0(p));
                else
                    a = CreateArcLengthFromStart(p, (Arc)crvZ0);
            }
            else
            {
                a = 0.0;
            }

            return new XYZ(a, default, p.Z);
        }


        /// <summary>
        /// Returns the length along CrvZ0 from its start to the plan position of p, using a
        /// three-point arc from the start to p that passes through the first tessellation point.
        /// Example: a quarter circle of radius 10 from (10,0,0) to (0,10,0) with p at
        /// (7.071,7.071,0) gives about 7.854, a quarter of pi times 10.
        /// </summary>
        public static double CreateArcLengthFromStart(XYZ p, Arc CrvZ0)
        {
            // An end-point match at 3 digits in plan returns the full length without building an
            // arc.
            if (XYCompare(p, CrvZ0.GetEndPoint(1), 3, false, 0.01))
                return CrvZ0.Length;



            // Points at or next to the first tessellation points fall back to straight distance,
            // because a three-point arc needs three distinct points.
            if (Z0(p).DistanceTo(Z0(CrvZ0.Tessellate()[1])) < 1E-06)
                return CrvZ0.Tessellate()[0].DistanceTo(Z0(p));

            if (Z0(p).DistanceTo(Z0(CrvZ0.Tessellate()[0])) < 1E-05)
                return Z0(CrvZ0.Tessellate()[0]).DistanceTo(Z0(p));

            // Arc.Create takes the two ends first and the point on the arc last, so the new arc
            // starts where CrvZ0 starts, ends at p, and bends the same way because it passes
            // through tess[1].
            var arcN = Arc.Create(Z0(CrvZ0.Tessellate()[0]), Z0(p), CrvZ0.Tessellate()[1]);

            // If p lies before tess[1], the arc forced through tess[1] goes the long way round and
            // comes out longer than CrvZ0. That case, tested at 2 decimals, returns the straight
            // distance instead.
            if (Math.Round(arcN.Length, 2) > Math.Round(CrvZ0.Length, 2))
            {
                return Z0(CrvZ0.Tessellate()[0]).DistanceTo(Z0(p));
            }
            return arcN.Length;
        }


        /// <summary>
        /// Returns p with Z replaced by the given value; X and Y are unchanged.
        /// </summary>
        public static XYZ ZUp(this XYZ p, double Z = 0)
        {
            return new XYZ(p.X, p.Y, Z);
        }



        /// <summary>
        /// Returns a copy of the curve at elevation Z. Ellipses keep their axes and parameters,
        /// with only the centre moved. HermiteSplines are rebuilt through their tessellation points
        /// at Z, and arcs become three-point arcs through their first, second and last tessellation
        /// points. Every other type, NurbSpline included, becomes the straight line between its
        /// first and last tessellation points.
        /// </summary>
        public static Curve CurveUp(this Curve crv, double Z = 0, string from = "")
        {
            if (crv.GetType() == typeof(Ellipse))
            {
                var e = (Ellipse)crv;
                // Only the centre's Z changes, so an ellipse whose axes are not horizontal keeps
                // its tilt.
                return Ellipse.CreateCurve(ZUp(e.Center, Z), e.RadiusX, e.RadiusY, e.XDirection, e.YDirection, e.GetEndParameter(0), e.GetEndParameter(1));
            }



            else
            {

                if (crv.GetType() == typeof(HermiteSpline))
                {
                    var e = (HermiteSpline)crv;
                    var lP = new List<XYZ>();

                    // The new spline passes through tessellated points, not the original control
                    // points, so its shape follows the sampled curve.
                    for (int i = 0, loopTo = e.Tessellate().Count - 1; i <= loopTo; i++)
                        lP.Add(ZUp(e.Tessellate()[i], Z));

                    return HermiteSpline.Create(lP, false);
                }
                else
                {

                    // For an arc, tessellation point 1 serves as the point on the arc, and points
                    // 0 and last as its ends, all set to height Z.
                    if (crv.IsCyclic)
                    {
                        var p0 = new XYZ(crv.Tessellate()[1].X, crv.Tessellate()[1].Y, Z);
                        var p1 = new XYZ(crv.Tessellate()[0].X, crv.Tessellate()[0].Y, Z);
                        var p2 = new XYZ(crv.Tessellate()[checked(crv.Tessellate().Count - 1)].X, crv.Tessellate()[checked(crv.Tessellate().Count - 1)].Y, Z);

                        return Arc.Create(p1, p2, p0);
                    }

                    else
                    {
                        var p1 = new XYZ(crv.Tessellate()[0].X, crv.Tessellate()[0].Y, Z);
                        var p2 = new XYZ(crv.Tessellate()[checked(crv.Tessellate().Count - 1)].X, crv.Tessellate()[checked(crv.Tessellate().Count - 1)].Y, Z);

                        return Line.CreateBound(p1, p2);
                    }
                }

            }

        }




        /// <summary>
        /// Builds a one-line debugging text with both end points, the runtime type name and the
        /// second tessellation point.
        /// </summary>
        public static string CurveWatching(Curve crv)
        {
            string res = "";
            res = "Beg (" + Conversions.ToString(crv.GetEndPoint(0).X) + " ;  " + Conversions.ToString(crv.GetEndPoint(0).Y) + "  ;   " + Conversions.ToString(crv.GetEndPoint(0).Z) + " )   End (" + Conversions.ToString(crv.GetEndPoint(1).X) + " ;  " + Conversions.ToString(crv.GetEndPoint(1).Y) + "   ;  " + Conversions.ToString(crv.GetEndPoint(1).Z) + ")   LineType=" + crv.GetType().ToString() + "Tesselate(1)=" + crv.Tessellate()[1].ToString();



            return res;
        }

        /// <summary>
        /// True when X, Y and Z all round to the same value at znak digits. Because of the
        /// rounding, close values can still differ: at 3 digits, 1.0004 and 1.0006 become 1.000 and
        /// 1.001.
        /// </summary>
        public static bool XYZCompare(XYZ p1, XYZ p2, int znak = 10)
        {
            if (Math.Round(p1.X, znak) == Math.Round(p2.X, znak) & Math.Round(p1.Y, znak) == Math.Round(p2.Y, znak) & Math.Round(p1.Z, znak) == Math.Round(p2.Z, znak))
                return true;

            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same rule as XYZCompare on Y and Z only; X is ignored.
        /// </summary>
        public static bool YZCompare(XYZ p1, XYZ p2, int znak = 10)
        {
            if (Math.Round(p1.Y, znak) == Math.Round(p2.Y, znak) & Math.Round(p1.Z, znak) == Math.Round(p2.Z, znak))
                return true;

            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same rule as XYZCompare on X and Z only; Y is ignored.
        /// </summary>
        public static bool XZCompare(XYZ p1, XYZ p2, int znak = 10)
        {
            if (Math.Round(p1.X, znak) == Math.Round(p2.X, znak) & Math.Round(p1.Z, znak) == Math.Round(p2.Z, znak))
                return true;

            else
            {
                return false;
            }
        }

        /// <summary>
        /// Compares points in plan only; Z is never read. With isCalculateWithDistance the test is
        /// a plan distance below epsln; otherwise X and Y are rounded to znak digits and epsln is
        /// not read. Every caller here uses the rounding mode.
        /// </summary>
        public static bool XYCompare(XYZ p1, XYZ p2, int znak = 10,bool isCalculateWithDistance = false, double epsln = 0.01)
        {
            if (isCalculateWithDistance)
            {

                if (Z0(p1).DistanceTo(Z0(p2))< epsln)
                    return true;

                else
                {
                    return false;
                }

            }

            else
            {
                // d is half a unit of the next digit, e.g. 0.0005 for znak 3, and both values are
                // shifted by it before rounding. Example at 3 digits: 1.0004 and 1.0006 become
                // 1.0009 and 1.0011, and both round to 1.001, so they compare equal where plain
                // rounding would not.
                double d = 5 * Math.Pow(10d, 0 - znak - 1);
                if (Math.Round(p1.X + d, znak) == Math.Round(p2.X + d, znak) & Math.Round(p1.Y + d, znak) == Math.Round(p2.Y + d, znak))
                    return true;

                else
                {
                    return false;
                }


            }


        }

        /// <summary>
        /// Drops p to Z = 0, so that plan comparisons and distances ignore height.
        /// </summary>
        public static XYZ Z0(this XYZ p)
        {
            return new XYZ(p.X, p.Y, 0D);
        }

        /// <summary>
        /// Degrees to radians, e.g. 180 gives pi and 10 gives about 0.1745.
        /// </summary>
        public static double GradToRad(double AngleGrad)
        {
            return AngleGrad * Math.PI / 180d;
        }

        public static double RadToGrad(double AngleRad)
        {
            return 180d * AngleRad / Math.PI;
        }

        /// <summary>
        /// True when GeomUtils reports any intersection point between the two curves. The helper is
        /// picked by the running Revit version number: GetCurvesPointsOld below 2027,
        /// GetCurvesPointsNew from 2027 on.
        /// </summary>
        public static bool IsIntersection(Document doc, Curve crv1, Curve crv2)
        {
            var ip = new List<XYZ>();

            // VersionNumber is parsed as an integer; a non-numeric string would make
            // Convert.ToInt32 throw.
            int rv = Convert.ToInt32(doc.Application.VersionNumber);
            if (rv < 2027)
                ip = GeomUtils.GetCurvesPointsOld(crv1, crv2);
            else
            {
                ip = GeomUtils.GetCurvesPointsNew(crv1, crv2);
            }

            if (ip.Any())
            {
                return true;
            }

            else
            {
                return false;
            }
        }

        /// <summary>
        /// Tests whether crv2 passes through a small circle of radius Rads around either end of
        /// crvCircle. Four arcs are tried in turn: start small part, start large part, end small
        /// part, end large part. The first with hits decides, and the later ones are not tested.
        /// arrRes receives that arc's points only if the caller passed a non-null list.
        /// </summary>
        public static bool IsIntersectionWithCircle(Document doc, Curve crvCircle, Curve crv2, [Optional, DefaultParameterValue(0.05)] double Rads, [Optional, DefaultParameterValue(null)] ref List<XYZ> arrRes)
        {
            var OrtX = new XYZ(1d, 0d, 0d);
            var OrtY = new XYZ(0d, 1d, 0d);

            // Each circle is split into a 1°–10° arc and a 10°–361° arc covering a full turn, both
            // in the horizontal plane through the end point.
            var arc10 = Arc.Create(crvCircle.GetEndPoint(0), Rads, GradToRad(1d), GradToRad(10d), OrtX, OrtY);
            var arc361 = Arc.Create(crvCircle.GetEndPoint(0), Rads, GradToRad(10d), GradToRad(361d), OrtX, OrtY);

            var arc10_s = Arc.Create(crvCircle.GetEndPoint(1), Rads, GradToRad(1d), GradToRad(10d), OrtX, OrtY);
            var arc361_s = Arc.Create(crvCircle.GetEndPoint(1), Rads, GradToRad(10d), GradToRad(361d), OrtX, OrtY);

            int rv = Convert.ToInt32(doc.Application.VersionNumber);

            var ip = new List<XYZ>();
            if (rv < 2027)
                ip = GeomUtils.GetCurvesPointsOld(arc10, crv2);
            else
            {
                ip = GeomUtils.GetCurvesPointsNew(arc10, crv2);
            }

            if (ip.Any())
            {
                if (!(arrRes is null))
                    arrRes = ip;
                return true;
            }

            else
            {
                //another part of circle
                var ip2 = new List<XYZ>();
                if (rv < 2027)
                    ip2 = GeomUtils.GetCurvesPointsOld(arc361, crv2);
                else
                {
                    ip2 = GeomUtils.GetCurvesPointsNew(arc361, crv2);
                }
                if (ip2.Any())
                {
                    if (!(arrRes is null))
                        arrRes = ip2;
                    return true;
                }

                else
                {
                    //another part of circle
                    var ip3 = new List<XYZ>();
                    if (rv < 2027)
                        ip3 = GeomUtils.GetCurvesPointsOld(arc10_s, crv2);
                    else
                    {
                        ip3 = GeomUtils.GetCurvesPointsNew(arc10_s, crv2);
                    }
                    if (ip3.Any())
                    {
                        if (!(arrRes is null))
                            arrRes = ip3;
                        return true;
                    }

                    else
                    {
                        //another part of circle
                        var ip4 = new List<XYZ>();
                        if (rv < 2027)
                            ip4 = GeomUtils.GetCurvesPointsOld(arc361_s, crv2);
                        else
                        {
                            ip4 = GeomUtils.GetCurvesPointsNew(arc361_s, crv2);
                        }
                        if (ip4.Any())
                        {
                            if (!(arrRes is null))
                                arrRes = ip4;
                            return true;
                        }


                        else
                        {
                            return false;

                        }

                    }

                }
            }







        }

        /// <summary>
        /// Appends the curves in list order, so each must start where the previous one ends, as
        /// CurveLoop.Append requires; with bXYChange, each curve's X and Y are swapped first.
        /// </summary>
        public static CurveLoop ListOfCurvToCurveLoop(this List<Curve> loc, bool bXYChange = false)
        {

            var curveLoop = new CurveLoop();
            for (int i = 0, loopTo = loc.Count - 1; i <= loopTo; i++)
            {




                if (bXYChange)
                    curveLoop.Append(CurveXYChange(loc[i]));

                else
                {
                    curveLoop.Append(loc[i]);
                }
            }

            return curveLoop;

        }

        /// <summary>
        /// Removes from Main, in place, every loop that matches a Subtrahend loop curve by curve:
        /// the same curve count, and CurveComparerRentaVex equality at each index. Matching is
        /// positional, so a loop with the same curves starting from a different one is not removed.
        /// The returned object is always the default null.
        /// </summary>
        public static object GetNotUseOpening(ref List<List<Curve>> Main, List<CurveLoop> Subtrahend)
        {
            //Нужно чтобы из основных петель удалились петли проёмов.
            object functionReturnValue = default;

            double i = 0;
            List<Curve> c;

            // After a removal, i is stepped back, so the loop that moves into the removed slot is
            // checked next.
            while (i <= checked(Main.Count - 1))
            {
                if (Main.Count == 0)
                {
                    break;
                }

                // i is a double used as an index; rounding it back to int is exact because it only
                // moves in whole steps.
                c = Main[checked((int)Math.Round(i))];

                foreach (CurveLoop cl in Subtrahend)
                {

                    var liC = cl.ToList();
                    if (liC.Count == c.Count)
                    {
                        var bRes = true;
                        for (int k = 0, loopTo = checked(liC.Count - 1); k <= loopTo; k++)
                        {
                            var crvCM = new CurveComparerRentaVex();

                            if (crvCM.Equals(liC[k], c[k]) == false)
                                bRes = false;


                        }


                        if (bRes)
                        {
                            Main.RemoveAt(checked((int)Math.Round(i)));
                            i = i - 1;
                            break;
                        }
                    }
                }



                i = i + 1;
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Rounds both end points to znak digits and rebuilds the curve. A cyclic curve becomes a
        /// three-point arc through the rounded ends and its unrounded second tessellation point;
        /// any other curve becomes the straight line between the rounded ends.
        /// </summary>
        public static Curve RoundCurve(Curve crv, int znak = 8)
        {
            var p0 = (XYZ)XYZRound(crv.GetEndPoint(0), znak);
            var p1 = (XYZ)XYZRound(crv.GetEndPoint(1), znak);

            if (crv.IsCyclic)
            {
                var ccurve = Arc.Create(p0, p1, crv.Tessellate()[1]);
                return ccurve;
            }

            else
            {
                var lcurve = Line.CreateBound(p0, p1);
                return lcurve;
            }
        }

        /// <summary>
        /// Joins the mGeometricG.NiC(...).CurveWatching text of each curve, one CRLF-terminated
        /// line per curve.
        /// </summary>
        public static string ListCurveWatching(List<Curve> lst)
        {
            string s = "";
            for (int i = 0, loopTo = lst.Count - 1; i <= loopTo; i++)
                s = s + mGeometricG.NiC(lst[i]).CurveWatching() + "\r\n";
            return s;
        }


        /// <summary>
        /// Same text for iCurve items, calling CurveWatching on them directly.
        /// </summary>
        public static string ListCurveWatching(List<iCurve> lst)
        {
            string s = "";
            for (int i = 0, loopTo = lst.Count - 1; i <= loopTo; i++)
                s = s + lst[i].CurveWatching() + "\r\n";
            return s;
        }


        /// <summary>
        /// Rounds each coordinate to znak digits with midpoints away from zero, e.g. 0.125 at 2
        /// digits gives 0.13 where default banker's rounding gives 0.12. The result is boxed as
        /// object, so callers cast it back to XYZ.
        /// </summary>
        public static object XYZRound(XYZ p, int znak = 8)
        {

            object functionReturnValue = default;
            var pR = new XYZ(Math.Round(p.X, znak, MidpointRounding.AwayFromZero), Math.Round(p.Y, znak, MidpointRounding.AwayFromZero), Math.Round(p.Z, znak, MidpointRounding.AwayFromZero));


            functionReturnValue = pR;
            return functionReturnValue;
        }


        /// <summary>
        /// Mirrors the curve across the plane X = Y by swapping X and Y of its points. Nurb and
        /// Hermite splines are rebuilt from swapped control points, and arcs from swapped ends plus
        /// a swapped middle tessellation point. All other curves become the line between the
        /// swapped ends.
        /// </summary>
        public static Curve CurveXYChange(Curve c)

        {
            var p0 = PointXYChange(c.GetEndPoint(0));
            var p1 = PointXYChange(c.GetEndPoint(1));

            IList<double> weights;
            IList<XYZ> controlPoints;

            if (c.GetType() == typeof(NurbSpline))
            {
                var hm = (NurbSpline)c;
                var controldPoints = (List<XYZ>)hm.CtrlPoints;
                for (int i = 0, loopTo = controldPoints.Count - 1; i <= loopTo; i++)
                    controldPoints[i] = PointXYChange(controldPoints[i]);
                controlPoints = controldPoints;
                weights = controldPoints.Select(f => 1d).ToList();


                var crrN = NurbSpline.CreateCurve(controlPoints, weights);

                return crrN;
            }
            else
            {
                if (c.GetType() == typeof(HermiteSpline))
                {
                    var hm = (HermiteSpline)c;
                    var controldPoints = (List<XYZ>)hm.ControlPoints;
                    for (int i = 0, loopTo = controldPoints.Count - 1; i <= loopTo; i++)
                        controldPoints[i] = PointXYChange(controldPoints[i]);
                    return HermiteSpline.Create(controldPoints, false);
                }
                else
                {
                    if (c.IsCyclic)
                    {
                        // Middle sample index is Count/2 rounded to even, e.g. 7 points give 3.5,
                        // which becomes index 4.
                        var pm = PointXYChange(c.Tessellate()[checked((int)Math.Round(c.Tessellate().Count / 2d))]);
                        var ccurve = Arc.Create(p0, p1, pm);
                        return ccurve;
                    }

                    else
                    {
                        var lcurve = Line.CreateBound(p0, p1);
                        return lcurve;
                    }
                }
            }
        }

        /// <summary>
        /// Swaps Y and Z of the end points, and of a middle tessellation point for arcs, mirroring
        /// across the plane Y = Z; any non-cyclic curve becomes a straight line.
        /// </summary>
        public static Curve CurveYZChange(this Curve c)
        {
            var p0 = PointYZChange(c.GetEndPoint(0));
            var p1 = PointYZChange(c.GetEndPoint(1));
            if (c.IsCyclic)
            {
                var pm = PointYZChange(c.Tessellate()[checked((int)Math.Round(c.Tessellate().Count / 2d))]);
                var ccurve = Arc.Create(p0, p1, pm);
                return ccurve;
            }

            else
            {
                var lcurve = Line.CreateBound(p0, p1);
                return lcurve;
            }
        }

        /// <summary>
        /// Swaps X and Z the same way, mirroring across the plane X = Z; any non-cyclic curve
        /// becomes a straight line.
        /// </summary>
        public static Curve CurveXZChange(Curve c)
        {
            var p0 = PointXZChange(c.GetEndPoint(0));
            var p1 = PointXZChange(c.GetEndPoint(1));
            if (c.IsCyclic)
            {
                var pm = PointXZChange(c.Tessellate()[checked((int)Math.Round(c.Tessellate().Count / 2d))]);
                var ccurve = Arc.Create(p0, p1, pm);






                return ccurve;
            }

            else
            {
                var lcurve = Line.CreateBound(p0, p1);
                return lcurve;
            }
        }

        /// <summary>
        /// (x, y, z) becomes (y, x, z).
        /// </summary>
        public static XYZ PointXYChange(XYZ p)
        {
            return new XYZ(p.Y, p.X, p.Z);
        }

        /// <summary>
        /// (x, y, z) becomes (z, y, x).
        /// </summary>
        public static XYZ PointXZChange(XYZ p)
        {
            return new XYZ(p.Z, p.Y, p.X);
        }

        /// <summary>
        /// (x, y, z) becomes (x, z, y).
        /// </summary>
        public static XYZ PointYZChange(XYZ p)
        {
            return new XYZ(p.X, p.Z, p.Y);
        }




        /// <summary>
        /// Collects plan intersection points of the path with topography lines. Lines whose plan
        /// length is not above dist are dropped first, and the path and the remaining lines are
        /// flattened to Z 0 by CurveUp before intersecting. StartPoint and EndPoint are appended
        /// after all hits in both branches, so the result has at least those two points.
        /// </summary>
        public static List<XYZ> getHillPoints(Document doc, Curve CrvZ0Loc, List<Curve> TopoLines, XYZ StartPoint, XYZ EndPoint, double dist = 0.1d)
        {
            var pointList = new List<XYZ>();
            // Plan length uses only X and Y of the two end points, so a vertical segment is
            // dropped however long it is in Z.
            TopoLines = TopoLines.Where(vv => Math.Sqrt(Math.Pow(vv.GetEndPoint(0).X - vv.GetEndPoint(1).X, 2d) + Math.Pow(vv.GetEndPoint(0).Y - vv.GetEndPoint(1).Y, 2d)) > dist).ToList();
            // Null or empty results from GetIntersection are skipped, and the rest are merged into
            // one flat list in topography-line order.
            var a = TopoLines.Select(tp => GetIntersection(doc, CurveUp(CrvZ0Loc, 0, "getHillPoints"), CurveUp(tp, 0, "getHillPoints")))
                .Where(x => !(x is null))
                .Where(x => x.Count > 0)
                .SelectMany(x => x).ToList();

            if (a.Any())
            {
                foreach (XYZ p in a)
                    pointList.Add(p);
                pointList.Add(StartPoint);
                pointList.Add(EndPoint);
            }

            else
            {
                pointList.Add(StartPoint);
                pointList.Add(EndPoint);
            }

            return pointList;
        }

        /// <summary>
        /// Same version switch as IsIntersection, but returns the intersection points themselves.
        /// </summary>
        public static List<XYZ> GetIntersection(Document doc, Curve crv, Curve tp)
        {
            var ip = new List<XYZ>();

            int rv = Convert.ToInt32(doc.Application.VersionNumber);
            if (rv < 2027)
                ip = GeomUtils.GetCurvesPointsOld(crv, tp);
            else
            {
                ip = GeomUtils.GetCurvesPointsNew(crv, tp);
            }

            return ip;
        }

        /// <summary>
        /// Casts a vertical ray from (p.X, p.Y, extremumZ) against the given element ids in the 3D
        /// view and returns a hit point. Dir sets the ray's Z direction: when negative the highest
        /// hit is taken, otherwise the lowest. Null is returned when nothing is hit.
        /// </summary>
        public static XYZ GetPointOnTopoSurfaceNOTUSE(Document doc, XYZ p, int Dir, double extremumZ, List<Curve> TopoLine, List<ElementId> VisibleElementId, View V3D)
        {
            // FIND INTERSECTION WITH SE SURFACE
            var px = new XYZ(p.X, p.Y, extremumZ);
            var dir = new XYZ(default, default, Convert.ToDouble(Dir));
            var ri = new ReferenceIntersector(VisibleElementId, FindReferenceTarget.All, (View3D)V3D);

            var ref3 = (List<ReferenceWithContext>)ri.Find(px, dir);
            if (ref3.Count == 0)
            {


                return null;
            }

            var Ref5 = default(ReferenceWithContext);
            // Hits are matched by exact Z equality with the max or min, and FirstOrDefault picks
            // one when several share that Z.
            if (Dir < 0)
                Ref5 = ref3.Where(f => f.GetReference().GlobalPoint.Z == ref3.Select(t => t.GetReference().GlobalPoint.Z).Max()).FirstOrDefault();
            else
            {
                Ref5 = ref3.Where(f => f.GetReference().GlobalPoint.Z == ref3.Select(t => t.GetReference().GlobalPoint.Z).Min()).FirstOrDefault();
            }

            var refer1 = Ref5.GetReference();
            XYZ p1 = refer1.GlobalPoint;
            return p1;
        }


        /// <summary>
        /// Plan distance between the points, ignoring Z, boxed as object; e.g. (0,0,5) and (3,4,0)
        /// give 5.
        /// </summary>
        public static object GetDistance(XYZ p0, XYZ p1)
        {
            return Math.Sqrt(Math.Pow(p0.X - p1.X, 2d) + Math.Pow(p0.Y - p1.Y, 2d));
        }
        /// <summary>
        /// Sorts ip by X and then Y, and removes each point equal in plan at 10 digits to its
        /// predecessor. The walk runs from the end so that RemoveAt does not shift points still to
        /// be visited; of a run of equal points, the first in sorted order survives.
        /// </summary>
        public static void RemoveDuplicatAndT0T1(ref List<XYZ> ip)
        {
            ip = ip.OrderBy(t => t.X).ThenBy(t => t.Y).ToList();
            for (int i = checked(ip.Count - 1), loopTo = 1; i >= loopTo; i += -1)
            {
                if (XYCompare(ip[i], ip[checked(i - 1)], 10, false, 0.01) == true)
                    ip.RemoveAt(i);
                else
                {
                }
            }
        }

        /// <summary>
        /// Builds the part of arc Crv between p0 and p1. Each point becomes a length from Crv's
        /// start in plan: 0 when it matches the start, and for p1 the full length when it matches
        /// the end. From2DTo3D turns those lengths and their midpoint back into points on Crv, and
        /// a new arc is built through them. The points sit at Z 0, so callers lift the result; on
        /// failure null is returned.
        /// </summary>
        public static Curve CreateCrvBy2Points(Document doc, XYZ p0, XYZ p1, Curve Crv)
        {
            Curve crv;
            double l0, l1;
            int znak = 3;
            if (!XYCompare(Z0(Crv.GetEndPoint(0)), Z0(p0), znak, false, 0.01) == true)
                l0 = CreateArcLengthFromStart(p0, (Arc)CurveUp(Crv, 0, "CreateCrvBy2Points"));
            else
            {
                l0 = 0;
            }

            if (!XYCompare(Z0(Crv.GetEndPoint(0)), Z0(p1), znak, false, 0.01) == true)
                l1 = CreateArcLengthFromStart(p1, (Arc)CurveUp(Crv, 0, "CreateCrvBy2Points"));
            else
            {
                l1 = 0;
            }

            // A p1 matching Crv's end takes Crv's full length, overriding the value computed
            // above.
            if (XYCompare(Z0(Crv.GetEndPoint(1)), Z0(p1), znak, false, 0.01))
                l1 = Crv.Length;

            // Example: l0 = 2 and l1 = 8 give lmid = 5, halfway along the sub-arc, which serves as
            // the new arc's interior point.
            var lmid = (l0 + l1) / 2;



            bool bStartAngleOk = IsStartAngleOk((Arc)Crv);

            var p011 = From2DTo3D(new XYZ(l0, 0d, 0d), bStartAngleOk, (Arc)Crv);
            var p012 = From2DTo3D(new XYZ(l1, 0d, 0d), bStartAngleOk, (Arc)Crv);
            var p013 = From2DTo3D(new XYZ(lmid, 0d, 0d), bStartAngleOk, (Arc)Crv);

            // Arc.Create throws when the three points coincide or are collinear, e.g. when p0 and
            // p1 map to the same length; null is returned then.
            try
            {
                crv = Arc.Create(p011, p012, p013);

            }
            catch (Exception)
            {
                crv = null;
            }


            return crv;
        }



        /// <summary>
        /// Computes the point at the angle mGeometricG.GetStartAngle reports, measured from global
        /// X in plan around the centre, and checks at 10 digits that it is the arc's first end
        /// point. IsClockWise treats false as a clockwise arc, and From2DTo3D uses the result to
        /// choose the direction of travel.
        /// </summary>
        public static bool IsStartAngleOk(Arc ar)
        {
            var a1 = Microsoft.VisualBasic.CompilerServices.Conversions.ToDouble(mGeometricG.GetStartAngle(ar));
            var ps = GetArcStartPoint(ar.Center, ar.Radius, a1);
            return XYCompare(ar.GetEndPoint(0), ps, 10, false, 0.01);
        }

        /// <summary>
        /// Example: centre (1,2,3), radius 2 and angle pi/2 give (1,4,3); the point keeps the
        /// centre's Z.
        /// </summary>
        public static XYZ GetArcStartPoint(XYZ center, double radius, double startAngleRad)
        {
            double x = center.X + (radius * Math.Cos(startAngleRad));
            double y = center.Y + (radius * Math.Sin(startAngleRad));
            return new XYZ(x, y, center.Z);
        }

        /// <summary>
        /// Maps a length along arc Crv, held in p.X, back to a point on Crv, with Z taken from p.Z;
        /// length 0 returns Crv's start point. Otherwise the target angle is the start angle plus
        /// length/radius. For an arc that fails IsStartAngleOk, the start angle is first moved on
        /// by the whole sweep and the length is subtracted. Example: radius 10, start angle 0 and
        /// length 5*pi give pi/2 and the point centre + (0,10).
        /// </summary>
        public static XYZ From2DTo3D(XYZ p, bool bStartAngleOk, Arc Crv)
        {

            Arc ar;

            ar = Crv;
            double p1 = p.X;
            if (p1 == 0D)
                return new XYZ(ar.GetEndPoint(0).X, ar.GetEndPoint(0).Y, p.Z);

            double st = Microsoft.VisualBasic.CompilerServices.Conversions.ToDouble(mGeometricG.GetStartAngle(ar));
            if (bStartAngleOk == false)
                st = st + ar.Length / ar.Radius;
            double v;
            if (bStartAngleOk == false)
                v = st - p1 / ar.Radius;
            else
            {
                v = st + p1 / ar.Radius;
            }

            var pl = Plane.CreateByOriginAndBasis(ar.Center, new XYZ(1, 0, 0), new XYZ(0, 1, 0));

            Curve ar1;
            XYZ p01;
            // A helper arc from the smaller to the larger of the two angles is built in a
            // horizontal plane at the centre, and its end at angle v is the point sought.
            if (st < v)
            {
                ar1 = Arc.Create(pl, ar.Radius, st, v);
                p01 = new XYZ(ar1.GetEndPoint(1).X, ar1.GetEndPoint(1).Y, p.Z);
            }

            else
            {
                ar1 = Arc.Create(pl, ar.Radius, v, st);
                p01 = new XYZ(ar1.GetEndPoint(0).X, ar1.GetEndPoint(0).Y, p.Z);
            }

            return p01;
        }

        /// <summary>
        /// Removes plan duplicates from ip. Of each pair equal at 2 digits it keeps the point with
        /// larger Z when bmax is true, smaller Z otherwise. The list is first reordered by plan
        /// distance from its first point and stays in that order. Example with bmax true: (1,1,3)
        /// and (1,1,5) leave only (1,1,5). With fewer than two points ip is untouched.
        /// </summary>
        public static void DelIdenticalPoints(ref List<XYZ> ip, bool bmax)
        {
            if (ip.Count < 2) return;
            var p = Z0(ip[0]);
            ip = ip.OrderBy(t => p.DistanceTo(Z0(t))).ToList();
            // Walks backward over adjacent pairs, so a run of equal points collapses one removal
            // at a time; when the Z values are equal the earlier point is kept.
            for (int i = checked(ip.Count - 2); i >= 0; i += -1)
            {
                if (XYCompare(ip[checked(i + 1)], ip[i], 2, false, 0.01))
                {

                    if (bmax)
                    {
                        if (ip[checked(i + 1)].Z > ip[i].Z)
                            ip.RemoveAt(i);
                        else

                        {
                            ip.RemoveAt(checked(i + 1));
                        }
                    }

                    else

                    {
                        if (ip[checked(i + 1)].Z < ip[i].Z)
                            ip.RemoveAt(i);
                        else

                        {
                            ip.RemoveAt(checked(i + 1));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as the XYZ overload, applied to each clXYZEarth's point p; surviving items
        /// keep their isOnEarth flag.
        /// </summary>
        public static void DelIdenticalPoints(ref List<clXYZEarth> ip, bool bmax)
        {
            if (ip.Count < 2) return;
            var p = Z0(ip[0].p);
            ip = ip.OrderBy(t => p.DistanceTo(Z0(t.p))).ToList();
            for (int i = checked(ip.Count - 2); i >= 0; i += -1)
            {
                if (XYCompare(ip[checked(i + 1)].p, ip[i].p, 2, false, 0.01))
                {

                    if (bmax)
                    {
                        if (ip[checked(i + 1)].p.Z > ip[i].p.Z)
                            ip.RemoveAt(i);
                        else

                        {
                            ip.RemoveAt(checked(i + 1));
                        }
                    }

                    else

                    {
                        if (ip[checked(i + 1)].p.Z < ip[i].p.Z)
                            ip.RemoveAt(i);
                        else

                        {
                            ip.RemoveAt(checked(i + 1));
                        }
                    }
                }
            }
        }




        /// <summary>
        /// Returns p shifted sideways in plan by ValidationArea, perpendicular to BaseCrv's
        /// direction, keeping isOnEarth. For an arc the direction is the tangent at p; for any
        /// other curve it is the chord from start to end. Z stays at p's Z because the offset is
        /// taken against global Z.
        /// </summary>
        public static clXYZEarth GetPerpendicularPoint(Document doc, clXYZEarth p, double ValidationArea, Curve BaseCrv, string FromSub = "")
        {
            XYZ p01;

            Line ls3;


            if (BaseCrv.IsCyclic)
            {
                bool bClockWise = IsClockWise((Arc)BaseCrv);

                // For clockwise arcs the sign is flipped so the offset lands on the same side
                // relative to the arc's direction of travel.
                if (bClockWise)
                    ValidationArea = -ValidationArea;
                var arBv = (Arc)BaseCrv;

                // The radius vector p - centre is rotated 90° counter-clockwise in plan. Example:
                // centre (0,0) and p (10,0) give (0,10), the tangent at that point.
                p01 = new XYZ(arBv.Center.Y - p.p.Y, -arBv.Center.X + p.p.X, 0);



            }

            else

            {
                p01 = new XYZ(BaseCrv.GetEndPoint(1).X - BaseCrv.GetEndPoint(0).X, BaseCrv.GetEndPoint(1).Y - BaseCrv.GetEndPoint(0).Y, 0);
            }

            // The unbound line through p is offset, and its origin, p moved by ValidationArea, is
            // the result.
            ls3 = Line.CreateUnbound(p.p, (p01).Normalize());
            ls3 = (Line)ls3.CreateOffset(ValidationArea, new XYZ(default, default, 1d));

            return new clXYZEarth(ls3.Origin, p.isOnEarth);
        }

        /// <summary>
        /// Arcs whose start does not sit at the reported start angle are treated as clockwise.
        /// </summary>
        public static bool IsClockWise(Arc ar)
        {
            return !IsStartAngleOk(ar);
        }


        /// <summary>
        /// Plain cast; a curve that is not an Arc throws InvalidCastException.
        /// </summary>
        public static Arc CurveToArc(Curve c)
        {
            var arR = (Arc)c;
            return arR;
        }

        /// <summary>
        /// Replaces both ',' and '.' with the first character of the current culture's currency
        /// decimal separator, so text written with either separator parses under that culture.
        /// Example: under a culture that uses ',', "1.5" becomes "1,5".
        /// </summary>
        public static object ReplaceValue(string str)
        {
            {
                char char_2, char_3;
                char_2 = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
                char_3 = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
                str = str.Replace(",", Conversions.ToString(char_2)).Replace(".", Conversions.ToString(char_3));
            }
            return str;
        }


        /// <summary>
        /// Arc centre for cyclic curves, which are cast to Arc; for any other curve, the midpoint
        /// of its end points.
        /// </summary>
        public static XYZ GetCenterArcOrSpline(Curve crv)
        {
            if (crv.IsCyclic)
            {
                var ar = (Arc)crv;
                return ar.Center;
            }

            else
            {
                return (crv.GetEndPoint(0) + crv.GetEndPoint(1)) / 2d;
            }
        }

        /// <summary>
        /// Sets p0 to the centre of crvs[0], and p1 to the first centre among crvs[1..3] that
        /// differs from it in plan at 10 digits. If all four match, p1 keeps the value the caller
        /// passed in. crvs needs at least four items, and the returned object is always null.
        /// </summary>
        public static object Get2CentersFrom4Arcs(List<Curve> crvs, ref XYZ p0, ref XYZ p1)
        {
            object functionReturnValue = default;
            var vv0 = GetCenterArcOrSpline(crvs[0]);
            var vv1 = GetCenterArcOrSpline(crvs[1]);
            var vv2 = GetCenterArcOrSpline(crvs[2]);
            var vv3 = GetCenterArcOrSpline(crvs[3]);


            p0 = vv0;
            if (!XYCompare(vv1, vv0, 10, false, 0.01))
                p1 = vv1;
            else
            {
                if (!XYCompare(vv2, vv0, 10, false, 0.01))
                    p1 = vv2;
                else
                {
                    if (!XYCompare(vv3, vv0, 10, false, 0.01))
                        p1 = vv3;
                    else
                    {
                    }
                }
            }



            return functionReturnValue;
        }

        /// <summary>
        /// Arcs are returned as they are, and a HermiteSpline becomes the arc through its ends and
        /// its second tessellation point. Any other type is cast to Arc, which throws for non-arcs.
        /// </summary>
        public static Arc CreateArcFromCurve(Curve crv)

        {
            if (mGeometricG.NiC(crv).isArc())
            {
                var crvArc = (Arc)crv;
                return crvArc;
            }

            else
            {
                if (mGeometricG.NiC(crv).isHermiteSpline())
                {
                    var ar = Arc.Create(crv.GetEndPoint(0), crv.GetEndPoint(1), crv.Tessellate()[1]);
                    return ar;
                }

                else
                {

                    var crvArc = (Arc)crv;
                    return crvArc;
                }



            }




        }

        /// <summary>
        /// Turns the edge curves of a cylinder lying along path crvz0 into a four-sided outline.
        /// Its two end centres are projected onto the path in plan, the path between them becomes
        /// the axis, and the axis is copied at centre height plus and minus the radius. Result
        /// order: upper side, lower side, then the two end lines joining their start points and
        /// their end points. The radius comes from crvs[0].
        /// </summary>
        public static List<Curve> CilinderEdgeLinesToRectangleLine(Document doc, Curve crvz0, List<Curve> crvs)
        {
            var res = new List<Curve>();
            var arc0 = CreateArcFromCurve(crvs[0]);
            double rad = arc0.Radius;
            XYZ p0 = new XYZ();
            XYZ p1 = new XYZ();
            Get2CentersFrom4Arcs(crvs, ref p0, ref p1);

            // Projection keeps each centre's Z, so p0.Z is the axis height used below.
            p0 = ProjectionPointOnCurve(doc, p0, crvz0);
            p1 = ProjectionPointOnCurve(doc, p1, crvz0);






            if (crvz0.IsCyclic)
            {
                Curve cr;

                // Ellipse path: the centres are ordered by length along the path, so p0 is nearer
                // the start before mGeometricG.CreateEllipseBy2Points is called.
                if (mGeometricG.NiC(crvz0).isEllipse())

                {

                    //ELLIPSE
                    iCurve crvTrimmed = null;
                    var lenth = mGeometricG.TryArcLength(doc, Z0(p0), mGeometricG.NiC(crvz0), ref crvTrimmed);
                    crvTrimmed = null;

                    if (lenth > mGeometricG.TryArcLength(doc, Z0(p1), mGeometricG.NiC(crvz0), ref crvTrimmed))
                    {
                        XYZ p01 = p0;
                        p0 = p1;
                        p1 = p01;
                    }

                    cr = mGeometricG.CreateEllipseBy2Points(doc, p0, p1, mGeometricG.NiC(crvz0));
                }


                else
                {
                    // Arc path: the sub-arc between the two projected centres, built at Z 0.
                    cr = CreateCrvBy2Points(doc, p0, p1, crvz0);
                }


                var cr2 = cr.Clone();

                // CurveUp rebuilds the axis at each height, so both copies share the axis shape in
                // plan.
                var curve1 = (Curve)CurveUp(cr, p0.Z + rad, "CilinderEdgeLinesToRectangleLine");
                var curve2 = (Curve)CurveUp(cr, p0.Z - rad, "CilinderEdgeLinesToRectangleLine");

                res.Add(curve1);
                res.Add(curve2);

                // The end lines join matching ends of the two copies; each is vertical and twice
                // the radius long.
                var l1 = (Curve)Line.CreateBound(curve1.GetEndPoint(0), curve2.GetEndPoint(0));
                var l2 = (Curve)Line.CreateBound(curve1.GetEndPoint(1), curve2.GetEndPoint(1));
                res.Add(l1);
                res.Add(l2);

                return res;
            }






            else
            {
                // Straight path: the axis is the line between the projected centres, and CurveUp
                // then sets both copies to p0's height plus or minus the radius.
                var cr = Line.CreateBound(p0, p1);
                var cr2 = (Line)cr.Clone();
                var curve1 = (Line)CurveUp(cr, p0.Z + rad, "CilinderEdgeLinesToRectangleLine");
                cr2 = (Line)CurveUp(cr, p0.Z - rad, "CilinderEdgeLinesToRectangleLine");
                res.Add(curve1);
                res.Add(cr2);

                var l1 = (Line)Line.CreateBound(curve1.GetEndPoint(0), cr2.GetEndPoint(0));
                var l2 = (Line)Line.CreateBound(curve1.GetEndPoint(1), cr2.GetEndPoint(1));
                res.Add(l1);
                res.Add(l2);

                return res;
            }
        }



        /// <summary>
        /// Outline for an upright cylinder on path crvz0: two vertical lines at radius distance on
        /// either side of the centre along the path, joined into the closed loop p1→p2→p4→p3→p1.
        /// They run between the lowest and highest Z of the curves' start points. crvs[0] must be
        /// an Arc whose centre gives the cylinder axis.
        /// </summary>
        public static List<Curve> CilinderVerticalEdgeLinesToRectangleLine(Document doc, Curve crvz0, List<Curve> crvs)
        {
            var res = new List<Curve>();
            var arc0 = (Arc)crvs[0];
            double rad = arc0.Radius;
            XYZ p0 = Z0(arc0.Center);
            XYZ pX = new XYZ();
            XYZ pXP = new XYZ();
            // Heights come from each curve's start point only.
            double topZ = crvs.Max(b => b.GetEndPoint(0).Z);
            double botZ = crvs.Min(b => b.GetEndPoint(0).Z);




            if (crvz0.IsCyclic)
            {
                p0 = ProjectionPointOnCurve(doc, p0, crvz0);
                // A circle of radius rad around the projected centre is intersected with the path.
                // The opposite rectangle side is then placed by mirroring that hit through p0.
                var lineR = Line.CreateBound(p0, p0 + new XYZ(100, 0, 0));
                List<XYZ> interPoints = new List<XYZ>();
                // interPoints is non-null, so IsIntersectionWithCircle copies its hits into it; at
                // least one hit is needed because interPoints[0] is read next.
                IsIntersectionWithCircle(doc, lineR, crvz0, rad, ref interPoints);
                pX = interPoints[0];
                var cX = pX - p0;
                pXP = p0 + cX.Negate();

                var p1 = new XYZ(pX.X, pX.Y, botZ);
                var p2 = new XYZ(pX.X, pX.Y, topZ);
                var p3 = new XYZ(pXP.X, pXP.Y, botZ);
                var p4 = new XYZ(pXP.X, pXP.Y, topZ);
                res.Add(Line.CreateBound(p1, p2));
                res.Add(Line.CreateBound(p2, p4));
                res.Add(Line.CreateBound(p4, p3));
                res.Add(Line.CreateBound(p3, p1));

                return res;
            }






            else
            {
                // Straight path: the points lie rad away from the centre, toward and away from the
                // path's end point, via MovePoint; their Z is replaced below by botZ and topZ.
                pX = MovePoint(p0, crvz0.GetEndPoint(1), rad);
                pXP = MovePoint(p0, crvz0.GetEndPoint(1), -rad);

                var p1 = new XYZ(pX.X, pX.Y, botZ);
                var p2 = new XYZ(pX.X, pX.Y, topZ);
                var p3 = new XYZ(pXP.X, pXP.Y, botZ);
                var p4 = new XYZ(pXP.X, pXP.Y, topZ);
                res.Add(Line.CreateBound(p1, p2));
                res.Add(Line.CreateBound(p2, p4));
                res.Add(Line.CreateBound(p4, p3));
                res.Add(Line.CreateBound(p3, p1));

                return res;
            }




        }

        /// <summary>
        /// Finds the point on crv nearest to p in plan and returns it at p's original Z. Within
        /// 0.05 of the curve, p itself counts as on it. Otherwise a circle with radius equal to the
        /// plan distance is drawn round p; it touches the curve at the nearest point, and the first
        /// intersection found is taken. If no intersection is found, Curve.Project supplies the
        /// point.
        /// </summary>
        public static XYZ ProjectionPointOnCurve(Document doc, XYZ p, Curve crv)
        {
            XYZ p2 = default;
            double zDou = p.Z;
            p = Z0(p);
            crv = CurveUp(crv, 0, "ProjectionPointOnCurve");
            double dd = crv.Distance(p);
            if (dd > 0.05d)
            {

                // A full circle from 0 to 2π, in the horizontal plane through the flattened p.
                var arc5 = Arc.Create(p, dd, 0, 6.283185307179586d, XYZ.BasisX, XYZ.BasisY);
                var lip = GetIntersection(doc, arc5, crv);

                if (lip.Any())
                {

                    p2 = ZUp(lip[0], zDou);

                }
                else
                {
                    p2 = ZUp(crv.Project(p).XYZPoint, zDou);
                }







            }




            else
            {
                p2 = ZUp(p, zDou);

            }




            return p2;




        }
        /// <summary>
        /// Returns the plan point Lent along the line from pStart toward pEnd; a negative Lent goes
        /// the other way. It divides the segment in the ratio t = Lent/(L - Lent), which places the
        /// point at pStart + (Lent/L)(pEnd - pStart). Example: pStart (0,0), pEnd (10,0) and Lent 2
        /// give l = 8, t = 0.25 and x = 2.5/1.25 = 2. When Lent equals the distance, pEnd is
        /// returned; otherwise the result's Z is 0.
        /// </summary>
        public static XYZ MovePoint(XYZ pStart, XYZ pEnd, double Lent)
        {
            var lRad = Lent;
            double L2p = pStart.DistanceTo(pEnd);
            double l = L2p - lRad;
            double t, x, y, z = default;
            if (l == 0)
                return pEnd;
            else
            {
                t = lRad / l;
                x = (pStart.X + t * pEnd.X) / (1 + t);
                y = (pStart.Y + t * pEnd.Y) / (1 + t);
                return new XYZ(x, y, z);
            }

        }

        /// <summary>
        /// el.Category must not be null, since its Id is read for the category filter.
        /// </summary>
        public static  bool IsElementVisibleInView(View View, Element el)
        {
            Document doc = el.Document;
            ElementId elId = el.Id;

            // The id-parameter equality rule plus the category filter narrow the view
            // collector to this one element. The result is true only if the view would collect it.
            FilterRule hostFilterRule
              = ParameterFilterRuleFactory.CreateEqualsRule(
                new ElementId(BuiltInParameter.ID_PARAM),
                elId);
            ElementParameterFilter filter = new ElementParameterFilter(
              hostFilterRule);

            Category category = el.Category;
            ElementCategoryFilter filter2 = new ElementCategoryFilter(
              category.Id);

            FilteredElementCollector coll = new FilteredElementCollector(
              doc, View.Id)
              .WhereElementIsNotElementType()
              .WherePasses(filter2)
              .WherePasses(filter);

            return coll.Any<Element>();
        }
    }
}
