/*
 * Geometry and view helpers for a Revit wall-layout command. The curve helpers bridge gaps in
 * curve lists, keep only the curves that lie before a cut point, merge touching lines and arcs of
 * a loop, and split an arc at that cut point. CrossCorrection compares two neighbouring entries of
 * a clWall list and rewrites the reference curve and loops of one of them in place.
 * lFaceTolFaceInfo and OneTouch wrap Revit faces and references in the project's own types.
 * createElevationView reads clAnaliticModel.isXYChange to place a new elevation marker, then
 * rewrites that flag with a drawing probe, which setupElevationView repeats for an existing view.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using RentaVex;
using CheckMulti;
using static iCurve;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.Linq;
using FenriTro;

namespace prjUE
{
    public partial class prjUEMain : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// Keeps one part of arc c, cut at the plan position of stkl (its Z is replaced by the Z of
        /// c's start). The first part, from c's start to stkl, is kept when bUhod matches the
        /// result of IsReversed on both arcs flattened to Z = 0. Otherwise the part from stkl to
        /// c's end is kept. The boolean passed to GetPoinFromMagicTesselate tells it which part to
        /// use when finding the mid point. The result is an Arc returned as object.
        /// </summary>
        internal static object SplitArcHbrdFce2(bool bUhod, Arc cirline, Arc c, XYZ stkl)
        {
            XYZ startPoint, endPoint, midPoint;
            if (bUhod)
                if (mGeometricG.IsReversed(mFunction.CurveUp(cirline, 0, "GetNewHybridFace2"), mFunction.CurveUp(c, 0, "GetNewHybridFace2")))
                {
                    startPoint = c.GetEndPoint(0);
                    endPoint = new XYZ(stkl.X, stkl.Y, c.GetEndPoint(0).Z);
                    midPoint = GetPoinFromMagicTesselate(startPoint, endPoint, c, cirline, true);
                }
                else
                {
                    startPoint = new XYZ(stkl.X, stkl.Y, c.GetEndPoint(0).Z);
                    endPoint = c.GetEndPoint(1);
                    midPoint = GetPoinFromMagicTesselate(startPoint, endPoint, c, cirline, false);
                }
            else if (mGeometricG.IsReversed(mFunction.CurveUp(cirline, 0, "GetNewHybridFace2"), mFunction.CurveUp(c, 0, "GetNewHybridFace2")))
            {
                startPoint = new XYZ(stkl.X, stkl.Y, c.GetEndPoint(0).Z);
                endPoint = c.GetEndPoint(1);
                midPoint = GetPoinFromMagicTesselate(startPoint, endPoint, c, cirline, false);
            }
            else
            {
                startPoint = c.GetEndPoint(0);
                endPoint = new XYZ(stkl.X, stkl.Y, c.GetEndPoint(0).Z);
                midPoint = GetPoinFromMagicTesselate(startPoint, endPoint, c, cirline, true);
            }
            // Arc.Create(start, end, pointOnArc) needs three distinct, non-collinear points, so
            // the mid point must lie strictly between the two ends.
            Arc arc = Arc.Create(startPoint, endPoint, midPoint);
            return arc;
        }

        /// <summary>
        /// Returns a copy of the list in which a straight Line fills each gap between one curve's
        /// end and the next curve's start. A final Line joins the last end back to the first start,
        /// so the result can form a closed chain. For example, if curve A ends at (0,0,0) and B
        /// starts at (1,0,0), a Line from (0,0,0) to (1,0,0) is placed between them.
        /// </summary>
        internal static object AddLines(List<Curve> lst)
        {
            List<Curve> result = new List<Curve>();
            // For n curves this visits pairs 0..n-2. With one curve the loop does not run and only
            // the closing check applies. An empty list reaches lst[-1] below.
            int last = checked(lst.Count - 2);
            for (int i = 0; i <= last; i = checked(i + 1))
            {
                result.Add(lst[i]);
                // Points are compared by mFunction.XYZCompare at precision 2. Ends that pass this
                // check are joined with no gap line, even if they are slightly apart.
                if (!mFunction.XYZCompare(lst[i].GetEndPoint(1), lst[checked(i + 1)].GetEndPoint(0), 2))
                {
                    Line gapLine = Line.CreateBound(lst[i].GetEndPoint(1), lst[checked(i + 1)].GetEndPoint(0));
                    result.Add(gapLine);
                }
            }
            // The last curve has no next neighbour in the loop, so it is added here, before the
            // closing gap check.
            result.Add(lst[checked(lst.Count - 1)]);
            if (!mFunction.XYZCompare(result[checked(result.Count - 1)].GetEndPoint(1), result[0].GetEndPoint(0), 2))
            {
                Line closingLine = Line.CreateBound(result[checked(result.Count - 1)].GetEndPoint(1), result[0].GetEndPoint(0));
                result.Add(closingLine);
            }
            return result;
        }

        /// <summary>
        /// Keeps each curve of the first loop in clw.crvls that has at least one tessellated point
        /// closer to start, in plan (Z set to 0), than stkl is. Curves lying wholly at or beyond
        /// that plan radius around start are left out. The input loops are not changed.
        /// </summary>
        internal static List<Curve> DeleteLeftLines(Document doc, XYZ start, XYZ stkl, clWall clw)
        {
            List<Curve> result = new List<Curve>();

            foreach (Curve current in clw.crvls[0])
            {
                bool flag = false;
                foreach (XYZ point in current.Tessellate())
                {
                    // Both distances are measured after flattening to Z = 0, so height differences
                    // between start, stkl and the curve are ignored.
                    if (mFunction.Z0(start).DistanceTo(mFunction.Z0(point)) < mFunction.Z0(start).DistanceTo(mFunction.Z0(stkl)))
                    {
                        flag = true;
                        break;
                    }
                }
                if (flag)
                {
                    result.Add(current);
                }
            }
            return result;
        }

        /// <summary>
        /// Merges neighbouring pieces of the loop into single curves and returns a new CurveLoop.
        /// Two Lines are merged when their normalized directions match at precision 2. Two Arcs are
        /// merged when they have the same radius and centre to 5 decimals. The pair made of the
        /// last and first curves is not checked.
        /// </summary>
        public static CurveLoop JoinCurvesInCerveloop(CurveLoop cl)
        {
            List<Curve> curves = ((IEnumerable<Curve>)cl).ToList<Curve>();
            // precision is declared in the loop header only so it can be shared by the direction
            // comparison below.
            for (int i = 0, precision = 2; !(i > checked(curves.Count - 2)); i = checked(i + 1))
            {
                if (curves[i].GetType() == typeof(Line) && curves[checked(i + 1)].GetType() == typeof(Line))
                {
                    Line line1 = (Line)curves[i];
                    Line line2 = (Line)curves[checked(i + 1)];
                    // Only lines with the same direction are merged; a pair running in opposite
                    // directions gives different normalized vectors. The merged Line runs from the
                    // first start to the second end, so it assumes the second line continues from
                    // the end of the first.
                    if (mFunction.XYZCompare(line1.Direction.Normalize(), line2.Direction.Normalize(), precision))
                    {
                        curves[i] = (Curve)Line.CreateBound(curves[i].GetEndPoint(0), curves[checked(i + 1)].GetEndPoint(1));
                        curves.RemoveAt(checked(i + 1));
                        // Stepping i back means the loop increment lands on the same index again,
                        // so the new longer line is tested against its new neighbour. Three
                        // collinear segments therefore become one.
                        i = checked(i - 1);
                        continue;
                    }
                }
                // IsCyclic is also true for ellipses, so NiC(...).isEllipse() keeps ellipses out
                // of the Arc casts below.
                if (checked(curves[i].IsCyclic & curves[i + 1].IsCyclic & !mGeometricG.NiC((Curve)curves[i]).isEllipse() & !mGeometricG.NiC((Curve)curves[i + 1]).isEllipse()))
                {
                    Arc arc1 = (Arc)curves[i];
                    Arc arc2 = (Arc)curves[checked(i + 1)];
                    if (System.Math.Round(arc1.Radius, 5) == System.Math.Round(arc2.Radius, 5) & mFunction.XYZCompare(arc1.Center, arc2.Center, 5))
                    {
                        // The first arc's end, which is also the join point of the two arcs, is
                        // used as the point on the arc. This keeps the merged arc on the same side
                        // as the two pieces.
                        curves[i] = (Curve)Arc.Create(((Curve)arc1).GetEndPoint(0), ((Curve)arc2).GetEndPoint(1), ((Curve)arc1).GetEndPoint(1));
                        curves.RemoveAt(checked(i + 1));
                        i = checked(i - 1);
                    }
                }
            }
            // The second argument of ListOfCurvToCurveLoop is passed as false.
            return mFunction.ListOfCurvToCurveLoop(curves, false);
        }

        /// <summary>
        /// Arc-based version of DeleteLeftLines. It keeps each curve of the first loop that has a
        /// tessellated point lying before stkl along clw.CR.CorrectCurveReference by more than 1e-6
        /// of arc length. The reference curve is cast to Arc, so a Line reference throws
        /// InvalidCastException.
        /// </summary>
        public List<Curve> DeleteLeftLinesCircle(Document doc, XYZ stkl, clWall clw)
        {
            List<Curve> result = new List<Curve>();
            Curve arc = clw.CR.CorrectCurveReference;
            foreach (Curve current in clw.crvls[0])
            {
                foreach (XYZ p in current.Tessellate())
                {
                    // Both positions are arc lengths measured from the reference arc's start. For
                    // example, a point at length 2.0 with stkl at 3.5 keeps the curve, while a
                    // point at 3.5000001 does not.
                    double pointLength = mFunction.CreateArcLengthFromStart(p, (Arc)arc);
                    double x = mFunction.CreateArcLengthFromStart(stkl, (Arc)arc);
                    double num = 1E-06;
                    // The 1e-06 margin stops a curve that only touches stkl from counting as lying
                    // before it.
                    if (pointLength < x)
                    {
                        double d = System.Math.Abs(pointLength - x);
                        if (d > num)
                        {
                            result.Add(current);
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a new CurveLoop for each input loop by appending that loop's curves in order, so
        /// the returned loops can be changed without changing the input list. Insert at the running
        /// index places loops in input order, the same as Add.
        /// </summary>
        public List<CurveLoop> CloneListOfCurveLoop(List<CurveLoop> lcl)
        {
            List<CurveLoop> result = new List<CurveLoop>();
            int num = 0;
            foreach (CurveLoop current in lcl)
            {
                CurveLoop curveLoop = new CurveLoop();
                foreach (Curve current2 in current)
                {
                    curveLoop.Append(current2);
                }
                result.Insert(num, curveLoop);
                num = checked(num + 1);
            }
            return result;
        }

        /// <summary>
        /// Compares wall k with wall k+1 of Res, so k + 1 must be a valid index. It returns early
        /// when the walls do not cross, when they share an end point, or when they overlap. An
        /// overlap sets Res[k].isOverlap. Otherwise it rebuilds the face loop and reference curve
        /// of either wall k+1 (when e is true) or wall k.
        /// </summary>
        internal static void CrossCorrection(Document doc, int k, ref List<clWall> Res)
        {
            // Both reference curves are flattened to Z = 0, so all the tests below work in plan.
            Curve curve = mFunction.CurveUp(Res[k].CR.CorrectCurveReference, 0.0, "CrossCorrection");
            Curve nextCurve = mFunction.CurveUp(Res[checked(k + 1)].CR.CorrectCurveReference, 0.0, "CrossCorrection");

            bool e, f;
            List<XYZ> list = null;

            // e records whether curve meets a circle test against nextCurve with tolerance 0.05.
            // It decides below which wall's face is rebuilt.
            e = mFunction.IsIntersectionWithCircle(doc, curve, nextCurve, 0.05, ref list);

            // list is passed by ref and is set back to null before every call, so no call receives
            // the points produced by an earlier one.
            list = null;
            f = mFunction.IsIntersectionWithCircle(doc, nextCurve, curve, 0.05, ref list);
            list = null;

            if (!mFunction.IsIntersectionWithCircle(doc, curve, nextCurve, 0.05, ref list))
            {
                list = null;
                if (!mFunction.IsIntersectionWithCircle(doc, nextCurve, curve, 0.05, ref list))
                {
                    return;
                }
            }
            // num rounds to 2, the precision used in the four end-point tests. Walls that meet end
            // to end within 0.01 in XY are left unchanged.
            double num = 2.0;
            if (mFunction.XYCompare(curve.GetEndPoint(0), nextCurve.GetEndPoint(0), checked((int)System.Math.Round(num)), false, 0.01))
            {
                return;
            }
            if (mFunction.XYCompare(curve.GetEndPoint(0), nextCurve.GetEndPoint(1), checked((int)System.Math.Round(num)), false, 0.01))
            {
                return;
            }
            if (mFunction.XYCompare(curve.GetEndPoint(1), nextCurve.GetEndPoint(0), checked((int)System.Math.Round(num)), false, 0.01))
            {
                return;
            }
            if (mFunction.XYCompare(curve.GetEndPoint(1), nextCurve.GetEndPoint(1), checked((int)System.Math.Round(num)), false, 0.01))
            {
                return;
            }
            // Two lines count as parallel when their angle rounds to 0.00 or lies within 1e-4 of
            // pi. A vertical unbounded line through either end of curve then meets nextCurve only
            // if nextCurve passes over that end in plan. That means the two lines lie along the
            // same run.
            if (!curve.IsCyclic & !nextCurve.IsCyclic)
            {
                XYZ xYZ = (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
                XYZ other = (nextCurve.GetEndPoint(1) - nextCurve.GetEndPoint(0)).Normalize();
                double num2 = xYZ.AngleTo(other);
                if (System.Math.Round(num2, 2) == 0.0 | System.Math.Abs(num2 - 3.1415926535897931) < 0.0001)
                {
                    Line line = Line.CreateUnbound(curve.GetEndPoint(0), new XYZ(0.0, 0.0, 1.0));
                    if (mFunction.IsIntersection(doc, nextCurve, line))
                    {
                        Res[k].isOverlap = true;
                        return;
                    }
                    line = Line.CreateUnbound(curve.GetEndPoint(1), new XYZ(0.0, 0.0, 1.0));
                    if (mFunction.IsIntersection(doc, nextCurve, line))
                    {
                        Res[k].isOverlap = true;
                        return;
                    }
                }
            }
            // Arcs with the same centre (precision 3, 0.01 XY tolerance) and radius to 3 decimals
            // lie on one circle. The same vertical-line test then shows whether they overlap.
            if (curve.IsCyclic & nextCurve.IsCyclic)
            {
                Arc firstArc = (Arc)curve;
                Arc arc = (Arc)nextCurve;
                if (mFunction.XYCompare(firstArc.Center, arc.Center, 3, false, 0.01) & System.Math.Round(firstArc.Radius, 3) == System.Math.Round(arc.Radius, 3))
                {
                    Line line = Line.CreateUnbound(curve.GetEndPoint(0), new XYZ(0.0, 0.0, 1.0));
                    if (mFunction.IsIntersection(doc, nextCurve, line))
                    {
                        Res[k].isOverlap = true;
                        return;
                    }
                    line = Line.CreateUnbound(curve.GetEndPoint(1), new XYZ(0.0, 0.0, 1.0));
                    if (mFunction.IsIntersection(doc, nextCurve, line))
                    {
                        Res[k].isOverlap = true;
                        return;
                    }
                }
            }
            // A line meeting an arc gets no overlap test and goes straight to the face rebuild.
            List<CurveLoop> list2 = new List<CurveLoop>();
            if (e)
            {
                // When e is true, GetNewHybridFace2 supplies the loop and the result is written to
                // wall k+1, not wall k. A null loop leaves Res unchanged.
                CurveLoop curveLoop = GetNewHybridFace2(doc, k, ref Res);
                if (Information.IsNothing(curveLoop))
                {
                    return;
                }
                list2.Add(curveLoop);
                checked
                {
                    // The horizontal curve is taken from the new loop using the wall's WW value.
                    // SetCorrectLine then adjusts it with CorrectWLC, so the two assignments must
                    // stay in this order.
                    Res[k + 1].CR.CorrectCurveReference = mGeometricG.GetHorizontalCurve(curveLoop, Res[k + 1].WW);
                }
                checked
                {
                    Res[k + 1].CR.CorrectCurveReference = mGeometricG.SetCorrectLine(Res[k + 1].CR.CorrectWLC, Res[k + 1].CR.CorrectCurveReference);
                }
                Res[checked(k + 1)].crvls = list2;
                return;
            }
            // When e is false, GetNewHybridFace rebuilds wall k, and its reference curve is
            // refreshed in the same two steps.
            CurveLoop curveLoop2 = GetNewHybridFace(doc, k, ref Res);
            list2.Add(curveLoop2);
            Res[k].CR.CorrectCurveReference = mGeometricG.GetHorizontalCurve(curveLoop2, Res[k].WW);
            Res[k].CR.CorrectCurveReference = mGeometricG.SetCorrectLine(Res[k].CR.CorrectWLC, Res[k].CR.CorrectCurveReference);
            Res[k].crvls = list2;
        }

        /// <summary>
        /// Wraps each face in a ClFaceInfo holding the face, its reference, its edge loop and W.WW.
        /// It also adds the horizontal curve derived from that loop. An empty face list gives an
        /// empty result.
        /// </summary>
        public List<ClFaceInfo> lFaceTolFaceInfo(Document doc, List<Face> lf, clWall W)
        {
            List<ClFaceInfo> list = new List<ClFaceInfo>();
            int num = checked(lf.Count - 1);
            for (int i = 0; i <= num; i = checked(i + 1))
            {
                List<CurveLoop> list2 = new List<CurveLoop>();
                CurveLoop curveLoop = new CurveLoop();
                // Only the first loop returned by GetEdgesAsCurveLoops is kept, so any further
                // loops of the face are not stored.
                curveLoop = lf[i].GetEdgesAsCurveLoops()[0];
                list2.Add(curveLoop);
                ClFaceInfo clFaceInfo = new ClFaceInfo(lf[i], lf[i].Reference, list2, W.WW);
                clFaceInfo.HorCurve = mGeometricG.CurveLoopToHorizontalCurve(W.WW, list2);
                list.Add(clFaceInfo);
            }
            return list;
        }

        /// <summary>
        /// Builds a clWall from the first interior reference when cHor shares a point with the
        /// interior curve. If not, it uses the first exterior reference when cHor shares a point
        /// with the exterior curve. If neither matches it returns null. The interior side is tested
        /// first, so it wins when both match. The chosen curve is flattened to Z = 0 and stored as
        /// CrvZ0.
        /// </summary>
        public clWall OneTouch(Document doc, UIApplication uiapp, Curve cHor, Curve curIntHor, Curve curExtHor, List<Reference> rInt, List<Reference> rExt)
        {
            clWall result;
            if (mFaces.IsSharedPoint(doc, cHor, curIntHor, false))
            {
                clWall clWall = new clWall(doc, uiapp, rInt[0]);
                clWall.CrvZ0 = mFunction.CurveUp(curIntHor, 0.0, "GetLOLWampReferences");
                result = clWall;
            }
            else if (mFaces.IsSharedPoint(doc, cHor, curExtHor, false))
            {
                clWall clWall2 = new clWall(doc, uiapp, rExt[0]);
                clWall2.CrvZ0 = mFunction.CurveUp(curExtHor, 0.0, "GetLOLWampReferences");
                result = clWall2;
            }
            else
            {
                result = null;
            }
            return result;
        }


        /// <summary>
        /// Counts how many of the four end-point pairs of the two curves lie within eps, giving 0
        /// to 4. A line and the same line reversed give 2: start matches end and end matches start.
        /// Two lines meeting at one corner give 1.
        /// </summary>
        public int GetIntersectionCount(Curve crv1, Curve crv2, double eps = 0.000001)
        {
            int num = 0;
            if (crv1.GetEndPoint(0).DistanceTo(crv2.GetEndPoint(0)) < eps)
            {
                num = checked(num + 1);
            }
            if (crv1.GetEndPoint(1).DistanceTo(crv2.GetEndPoint(0)) < eps)
            {
                num = checked(num + 1);
            }
            if (crv1.GetEndPoint(0).DistanceTo(crv2.GetEndPoint(1)) < eps)
            {
                num = checked(num + 1);
            }
            if (crv1.GetEndPoint(1).DistanceTo(crv2.GetEndPoint(1)) < eps)
            {
                num = checked(num + 1);
            }
            return num;
        }

        /// <summary>
        /// Returns the outer index of the first section group holding a section whose WAMpTemp
        /// entry has the wall id CurWalltId, or -1 if none is found. Each section's id is used
        /// directly as an index into WAMpTemp.
        /// </summary>
        internal static int GetLOLId(ElementId CurWalltId, List<List<clSection>> LoLTemp, List<clWallAnaliticModel> WAMpTemp)
        {
            int num = checked(LoLTemp.Count - 1);
            for (int i = 0; i <= num; i = checked(i + 1))
            {
                int num2 = checked(LoLTemp[i].Count - 1);
                for (int j = 0; j <= num2; j = checked(j + 1))
                {
                    int id = LoLTemp[i][j].id;
                    if (WAMpTemp[id].WallId == CurWalltId)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Creates an elevation view inside its own transaction and makes it the active view. It
        /// then rewrites am.isXYChange with a drawing probe. The incoming value of isXYChange
        /// chooses the marker corner, so the flag from an earlier probe affects placement. No
        /// transaction may be open when this is called, because it starts its own.
        /// </summary>
        public ViewSection createElevationView(UIDocument uidoc, Document doc, ref clAnaliticModel am)
        {
            Transaction transaction = new Transaction(doc, "Create View");
            transaction.Start();
            View activeView = doc.ActiveView;
            // The active view is cast to View3D, so the command must run from a 3D view.
            View3D view3D = (View3D)activeView;
            // The marker is placed at the lowest start-point Z among all BaseFrame curves of all
            // walls.
            double num = am.lWall.Min((clWall tl) => tl.BaseFrame.Min((Curve tt) => tt.GetEndPoint(0).Z));
            BoundingBoxXYZ boundingBoxFromView3d = mGeometricG.getBoundingBoxFromView3d(doc, view3D);
            XYZ orgPoint;
            // The marker goes to the max XY corner of the 3D view's box when isXYChange is set,
            // and to the min corner otherwise.
            if (am.isXYChange)
            {
                orgPoint = new XYZ(boundingBoxFromView3d.Max.X, boundingBoxFromView3d.Max.Y, num);
            }
            else
            {
                orgPoint = new XYZ(boundingBoxFromView3d.Min.X, boundingBoxFromView3d.Min.Y, num);
            }
            IEnumerable<ViewFamilyType> elevationTypes = from x in new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>()
                                                         where x.ViewFamily == ViewFamily.Elevation
                                                         select x;
            List<ViewFamilyType> list = elevationTypes.ToList<ViewFamilyType>();
            ViewFamilyType viewFamilyType = list.FirstOrDefault<ViewFamilyType>();
            // A type named Environment_WallLayout_Elevation is preferred. Otherwise the first
            // elevation view family type is used.
            if (list.Where((ViewFamilyType x) => x.Name.Equals("Environment_WallLayout_Elevation")).Any<ViewFamilyType>())
            {
                viewFamilyType = list.Where((ViewFamilyType x) => x.Name.Equals("Environment_WallLayout_Elevation")).FirstOrDefault<ViewFamilyType>();
            }
            // The marker is created with view scale 100.
            ElevationMarker elevationMarker = ElevationMarker.CreateElevationMarker(doc, viewFamilyType.Id, orgPoint, 100);
            IEnumerable<ViewPlan> viewPlans = (from f in new FilteredElementCollector(doc).OfClass(typeof(ViewPlan)).Cast<ViewPlan>()
                                               select f).ToList<ViewPlan>();
            // The first plan view that is not a template is passed as the plan view the elevation
            // is created from.
            ViewPlan level = viewPlans.Where((ViewPlan f) => !f.IsTemplate).FirstOrDefault<ViewPlan>();
            ViewSection viewSection = null;
            // Index 0 of a new marker can be unavailable depending on the marker type. The else
            // branch then loads a marker family and retypes the marker before trying again.
            if (elevationMarker.IsAvailableIndex(0))
            {
                viewSection = elevationMarker.CreateElevation(doc, level.Id, 0);
            }
            else
            {
                // The family file is looked for in a Families subfolder beside the folder that
                // holds the running assembly. If the file is missing or any step fails,
                // viewSection stays null.
                string location = global::System.Reflection.Assembly.GetExecutingAssembly().Location;
                string directoryName = global::System.IO.Path.GetDirectoryName(location);
                directoryName = global::System.IO.Directory.GetParent(directoryName)?.FullName;
                directoryName += "\\\\Families\\\\2020";
                string text = global::System.IO.Path.Combine(directoryName, "Env_WallLayoutMark_Circle.rfa");
                if (global::System.IO.File.Exists(text))
                {
                    Family family = null;
                    bool flag = doc.LoadFamily(text, out family);
                    if (flag)
                    {
                        doc.Regenerate();
                        ElementId symbol = family.GetFamilySymbolIds().First<ElementId>();
                        // The elevation type is duplicated under the preferred name, so a later
                        // run finds it through the name check above.
                        ElementType elementType = viewFamilyType.Duplicate("Environment_WallLayout_Elevation");
                        ElementId elementId = elementType.get_Parameter(BuiltInParameter.ELEM_TYPE_SYMBOL).AsElementId();
                        if (elementId != ElementId.InvalidElementId)
                        {
                            Element element = doc.GetElement(elementId);
                            bool flag2 = element.get_Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM).Set(symbol);
                            if (flag2)
                            {
                                elevationMarker.ChangeTypeId(elementType.Id);
                                doc.Regenerate();
                                if (elevationMarker.IsAvailableIndex(0))
                                {
                                    viewSection = elevationMarker.CreateElevation(doc, level.Id, 0);
                                }
                            }
                        }
                    }
                }
            }
            // Crop and near/far clipping are set while the transaction is still open, before
            // Commit.
            viewSection.CropBoxActive = false;
            viewSection.CropBoxVisible = false;
            viewSection.get_Parameter(BuiltInParameter.VIEWER_BOUND_ACTIVE_NEAR).Set(1);
            viewSection.get_Parameter(BuiltInParameter.VIEWER_BOUND_ACTIVE_FAR).Set(1);
            transaction.Commit();
            // The active view is changed only after Commit, because Revit does not allow changing
            // it while a transaction is open.
            uidoc.ActiveView = viewSection;
            // The probe tries to draw a 10-unit line along the Y axis in the new view. Revit
            // accepts a detail curve only when it lies in the view's plane, so success means the
            // view plane contains the Y direction.
            Line geomLine = Line.CreateBound(new XYZ(0.0, 0.0, 0.0), new XYZ(0.0, 10.0, 0.0));
            Transaction transaction2 = new Transaction(doc, "Create DetailCurve for elevationView");
            transaction2.Start();
            try
            {
                // The probe transaction is always rolled back, so no detail curve is left in the
                // model either way.
                doc.Create.NewDetailCurve(viewSection, geomLine);
                transaction2.RollBack();
                am.isXYChange = true;
            }
            catch (Exception ex)
            {
                // On failure the VB error state is set and then cleared, the transaction is rolled
                // back, and the flag is set to false.
                ProjectData.SetProjectError(ex);
                transaction2.RollBack();
                am.isXYChange = false;
                ProjectData.ClearProjectError();
            }
            return viewSection;
        }

        /// <summary>
        /// Runs the same Y-axis detail-curve probe as createElevationView on an existing view and
        /// stores the result in am.isXYChange. It opens its own transaction and always rolls it
        /// back, so the document is not changed.
        /// </summary>
        internal static void setupElevationView(ViewSection elevationView, Document doc, ref clAnaliticModel am)
        {
            Line geomLine = Line.CreateBound(new XYZ(0.0, 0.0, 0.0), new XYZ(0.0, 10.0, 0.0));
            Transaction transaction = new Transaction(doc, "Create DetailCurve for elevationView");
            transaction.Start();
            try
            {
                doc.Create.NewDetailCurve(elevationView, geomLine);
                transaction.RollBack();
                am.isXYChange = true;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                transaction.RollBack();
                am.isXYChange = false;
                ProjectData.ClearProjectError();
            }
        }
    }
}
