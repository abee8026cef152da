/*
 * Builds a trimmed boundary loop where two neighbouring clWall entries meet, plus small helpers
 * for wall side faces, side curves and start points. GetNewHybridFace and GetNewHybridFace2
 * intersect the reference curves of Res[k] and Res[k+1], raise an unbound vertical line through
 * that point, and cut the first loop of one wall against it. GetNewHybridFace cuts Res[k];
 * GetNewHybridFace2 repeats the same steps with the two entries swapped and cuts Res[k+1]. Arcs
 * are re-cut with SplitArcHbrdFce and GetPoinFromMagicTesselate, Hermite splines with
 * CutHermitSpline, and lines by endpoint tests. The pieces then go through AddLines and become a
 * CurveLoop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualBasic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;


namespace prjUE
{
    public partial class prjUEMain : IExternalCommand, IExternalCommandAvailability
    {
#region Дебаг

        /// <summary>
        /// Resolves every exterior, then every interior, side-face reference of the wall into a
        /// Face, keeping that order in the returned list.
        /// </summary>
        public List<Face> GetIntExtFaces(Document doc, Wall w)
        {
            var intExtFaces = new List<Reference>();            
            intExtFaces.AddRange(HostObjectUtils.GetSideFaces(w, ShellLayerType.Exterior));
            intExtFaces.AddRange(HostObjectUtils.GetSideFaces(w, ShellLayerType.Interior));
            List<Face> fs = new List<Face>();
            foreach (var item in intExtFaces)
            {
                // The element is looked up from the reference itself, and the cast assumes the
                // referenced geometry object is a Face.
                Face f = (Face)doc.GetElement(item).GetGeometryObjectFromReference(item);
                fs.Add(f);
            }
            return fs;
        }
        #endregion
        #region New Hybrid Face

        /// <summary>
        /// Returns a new Arc cut from c that runs between one end of c and stkl's plan position.
        /// The level is taken from c's start. Which part is kept depends on bUhod and on whether
        /// IsReversed reports cirline and c as opposite. The result is typed object, so callers
        /// cast it back to Arc.
        /// </summary>
        internal static object SplitArcHbrdFce( bool bUhod, Arc cirline, Arc c, XYZ stkl)
        {
            XYZ startpt, endpt;
            XYZ midpt;
            // Same flag values (true/true or false/false) keep the piece from stkl to c's end.
            // Mixed values (true/false or false/true) keep the piece from c's start to stkl.
            if (bUhod)
                if (mGeometricG.IsReversed(mFunction.CurveUp(cirline, 0, "GetNewHybridFace"), mFunction.CurveUp(c, 0, "GetNewHybridFace")))
                {
                    // Only X and Y come from stkl, and Z is copied from c's start point, so the
                    // new endpoint sits at c's elevation whatever stkl's Z is.
                    startpt = new XYZ(stkl.X, stkl.Y, c.GetEndPoint(0).Z);
                    endpt = c.GetEndPoint(1);
                    // With false, the mid point is the tessellation point next to c's end, so it
                    // lies on the kept part of the original arc.
                    midpt = GetPoinFromMagicTesselate(startpt, endpt, c, cirline, false);
                }
                else
                {
                    startpt = c.GetEndPoint(0);
                    endpt = new XYZ(stkl.X, stkl.Y, c.GetEndPoint(0).Z);
                    midpt = GetPoinFromMagicTesselate(startpt, endpt, c, cirline, true);
                }

            else //(bUhod)
            {
                if (mGeometricG.IsReversed(mFunction.CurveUp(cirline, 0, "GetNewHybridFace"), mFunction.CurveUp(c, 0, "GetNewHybridFace")))
                {
                    startpt = c.GetEndPoint(0);
                    endpt = new XYZ(stkl.X, stkl.Y, c.GetEndPoint(0).Z);
                    midpt = GetPoinFromMagicTesselate(startpt, endpt, c, cirline, true);
                }
                else
                {
                    startpt = new XYZ(stkl.X, stkl.Y, c.GetEndPoint(0).Z);
                    endpt = c.GetEndPoint(1);
                    midpt = GetPoinFromMagicTesselate(startpt, endpt, c, cirline, false);
                }
            }
            // The third argument is a point on the arc, so the new arc follows the original
            // curvature instead of being a free three-point fit.
            var arc = Arc.Create(startpt, endpt, midpt);
            return arc;
        }

        /// <summary>
        /// Tessellates Ar using half the p0–p1 distance, then returns the second point (isStartArc
        /// true) or the second-to-last point, passed through ZUp with Ar's start Z. The
        /// tessellation must give at least two points for either index to exist.
        /// </summary>
        internal static XYZ GetPoinFromMagicTesselate(XYZ p0, XYZ p1, Arc Ar, Arc ArOsn, bool isStartArc)
        {
            // The argument is half the chord; for example, endpoints 4 apart pass 2.
            var pts = Ar.NiC().MagicTessellate(p0.DistanceTo(p1) / 2);
            if(isStartArc)
                return pts[1].ZUp(Ar.NiC().StartPoint().Z);
            else
                return pts[pts.Count - 2].ZUp(Ar.NiC().StartPoint().Z);
        }

        /// <summary>
        /// Reads Res[k] and Res[k + 1], so k must be below Res.Count − 1. Res is passed by ref, but
        /// this method only reads it.
        /// </summary>
        internal static CurveLoop GetNewHybridFace(Document doc, int k, ref List<clWall> Res)
        {
            CurveLoop cl = new CurveLoop();
            List<Curve> crvs = new List<Curve>();
            bool isUp = false;
            iCurve ci1 = Res[k].CR.CorrectCurveReference.NiC();
            iCurve ci2 = Res[k + 1].CR.CorrectCurveReference.NiC();
            // isUp is true when Res[k + 1]'s curve starts nearer to Res[k]'s curve than it ends.
            // It is passed to SplitArcHbrdFce as bUhod.
            if (ci1.C.Distance(ci2.StartPoint()) < ci1.C.Distance(ci2.EndPoint())) isUp = true;
            var pts = mFunction.GetIntersection(doc, Res[k].CR.CorrectCurveReference, Res[k + 1].CR.CorrectCurveReference);

            // Only the first intersection point is used, so the two reference curves must meet at
            // least once.
            XYZ interPoint = pts[0];
            XYZ stkl = interPoint.Z0();
            XYZ startPt;
            XYZ point = Res[k + 1].CR.CorrectCurveReference.GetEndPoint(1).Z0();
            Line testLine = Line.CreateBound(point, point + new XYZ(0, 0, 10));
            List<XYZ> circleIntersections = null;
            // A 10-unit vertical probe from the end of Res[k + 1]'s curve is tested against
            // Res[k]'s curve with a 0.05 tolerance. A hit makes Res[k]'s end point the start
            // point; otherwise its start point is used.
            if (mFunction.IsIntersectionWithCircle(doc, testLine, Res[k].CR.CorrectCurveReference, 0.05, ref circleIntersections))
                startPt = Res[k].CR.CorrectCurveReference.GetEndPoint(1);
            else
            {
                startPt = Res[k].CR.CorrectCurveReference.GetEndPoint(0);
            }
            // Every collected loop curve is trimmed against this vertical line through the
            // junction point.
            Line L = Line.CreateUnbound(interPoint, new XYZ(0, 0, 1));

            Curve cirline = Res[k].CR.CorrectCurveReference;
            List<Curve> cirlines = new List<Curve>();
            if (Res[k].CR.CorrectCurveReference.IsCyclic)
            {
                Arc tmp = null;
                // Only the first arc found in the first loop is split. It becomes the reference
                // arc used to pick which loop curves belong to the curved side.
                foreach (var item in Res[k].crvls[0])                
                {
                    if (item.NiC().isArc())
                    {
                        tmp = (Arc)SplitArcHbrdFce(isUp, (Arc)cirline, (Arc)item, stkl);
                        break;
                    }
                }
                Curve arc = tmp.NiC().CurveUp();

                // Collects the loop curves that touch the reference arc within 0.01, checking
                // either the start point or the tessellation points.
                foreach (var item in Res[k].crvls[0])
                {
                    iCurve crv = new iCurve(item);
                    // A curve whose plan start and end coincide within 0.0001 is treated as
                    // vertical, so only its start point is tested against the arc.
                    if (crv.StartPoint().Z0().DistanceTo(crv.EndPoint().Z0()) < 0.0001) //если все точки на одной линии
                    {
                        if (arc.Distance(crv.StartPoint().Z0()) < 0.01)
                            cirlines.Add(item);
                    }
                    else
                    {
                        //прохожу по курвлупу, ищу точке расстояние между которыми
                        //равно радиусу внешней кривой-это начальная точек
                        var tes = item.NiC().iCurveUp().Tessellate();
                        for (int q = 0, qU = tes.Count - 1; q <= qU; q++)
                        {
                            if (arc.Distance(tes[q]) < 0.01)
                            {
                                cirlines.Add(item);
                                // One matching tessellation point is enough, and the break keeps a
                                // curve from being added more than once.
                                break;
                            }
                        }
                    }
                }

                foreach (var cir in cirlines)
                {


                    var ints = mFunction.GetIntersection(doc, cir, L);


                    // Curves that do not cross L are kept whole. Crossing curves of types other
                    // than Line, Arc and HermiteSpline match no case and are dropped.
                    if (!ints.Any()) crvs.Add(cir);
                    else
                    switch (cir.GetType())
                    {

                        case Type _ when cir.GetType() == typeof(Line):
                            {
                                // Compares distances along cirline from its start. For example,
                                // with startPt 5 along and stkl 3 along, dist2 > dist3 keeps the
                                // piece from the line's start to the crossing; otherwise the piece
                                // from the crossing to its end is kept.
                                double dist2 = mFunction.CreateArcLengthFromStart(startPt, (Arc)cirline);
                                double dist3 = mFunction.CreateArcLengthFromStart(stkl, (Arc)cirline);


                                if (dist2 > dist3)
                                {
                                    var ln = Line.CreateBound(cir.GetEndPoint(0), ints[0]);
                                    crvs.Add(ln);
                                }
                                else
                                {
                                    var ln = Line.CreateBound(ints[0], cir.GetEndPoint(1));
                                    crvs.Add(ln);
                                }


                                break;
                            }
                        case Type _ when cir.GetType() == typeof(Arc):
                            {
                                // Arcs crossing L are re-cut with the same isUp flag and base arc
                                // as the reference arc.
                                var ar = (Arc)SplitArcHbrdFce(isUp, (Arc)cirline, (Arc)cir, stkl);
                                crvs.Add(ar);
                                break;
                            }
                        case Type _ when cir.GetType() == typeof(HermiteSpline):
                            {
                                // Splines crossing L are shortened at stkl, keeping the side
                                // chosen by the direction test inside CutHermitSpline.
                                var he = CutHermitSpline(doc, cir, stkl, cirline);
                                crvs.Add(he);
                                break;
                            }
                    }

                }



            }
            else //если прямая - перемещаю точку входа на курвлуп к началу.
            {
                // Создаем курвлуп с новой точкой входа
                cirlines = DeleteLeftLines(doc, startPt, stkl, Res[k]);

                // In the straight branch only lines are trimmed, and curves that cross L and are
                // not lines are dropped.
                foreach (var cir in cirlines)
                {
                    var ints = mFunction.GetIntersection(doc, cir, L);
                    if (!ints.Any()) crvs.Add(cir);
                    else
                    switch (cir.GetType())
                    {
                        case Type _ when cir.GetType() == typeof(Line):
                            {                                
                                // If the line's start lies in the plan box between startPt and
                                // stkl, the piece up to the crossing is kept; otherwise the piece
                                // from the crossing onward is kept.
                                if (IsPointBetweenTwoPoints(cir.GetEndPoint(0),startPt,stkl))
                                {
                                    var ln = Line.CreateBound(cir.GetEndPoint(0), ints[0]);
                                    crvs.Add(ln); 
                                }
                                else
                                {
                                    var ln = Line.CreateBound(ints[0], cir.GetEndPoint(1));
                                    crvs.Add(ln);
                                }
                                break;
                            }
                    }

                }
                
            }
                
            // AddLines returns a type that is cast back to List<Curve>. The list is then turned
            // into a CurveLoop with false as the flag.
            crvs = (List<Curve>)AddLines(crvs);
            cl = crvs.ListOfCurvToCurveLoop(false);
            return cl;
        }

        /// <summary>
        /// Shortens a Hermite spline at the vertical line through stkl. It rebuilds the spline from
        /// the kept control points plus the crossing point.
        /// </summary>
        internal static HermiteSpline CutHermitSpline(Document doc, Curve c, XYZ stkl, Curve cirline)
        {
            HermiteSpline hrsp = (HermiteSpline)c;
            List<XYZ> pts = hrsp.ControlPoints.ToList();
            List<Line> lns = new List<Line>();
            // For n control points this makes n − 1 segments. Segment n runs from control point n
            // to control point n + 1, so segment indices match control-point indices.
            for (int n = 0, nU = pts.Count - 2; n <= nU; n++) lns.Add(Line.CreateBound(pts[n], pts[n + 1]));
            Line ln = Line.CreateUnbound(stkl, new XYZ(0, 0, 1));
            var insts = mFunction.GetIntersection(doc, hrsp, ln);
            XYZ interpt = insts[0];
            // Needs a control point whose Z equals the crossing's Z exactly. First throws
            // InvalidOperationException when none matches.
            XYZ HSStartpt = pts.Select(f => f).Where(d => d.Z == interpt.Z).First();
            int index = pts.FindIndex(d => d == HSStartpt);
            // A match on the last control point is stepped back one, because it has no following
            // segment.
            if (index == pts.Count - 1) index = index - 1;
            List<XYZ> newpts = new List<XYZ>();
            // Example with control points P0–P4 and a match at P2: the reversed case keeps P0, P1,
            // P2 and then the crossing. Otherwise it keeps the crossing, P3 and P4.
            if (mGeometricG.IsReversed(cirline.CurveUp(0, "GetNewHybridFace2"), c.CurveUp(0, "GetNewHybridFace2")))
            {
                for (int n = 0, nU = index; n <= nU; n++) newpts.Add(lns[n].GetEndPoint(0));
                newpts.Add(insts[0]);

            }
            else
            {                
                newpts.Add(insts[0]);
                for (int n = index, nU = lns.Count - 1; n <= nU; n++) newpts.Add(lns[n].GetEndPoint(1));
            }
            // false creates the rebuilt spline as non-periodic.
            var hrsp1 = HermiteSpline.Create(newpts, false);
            return hrsp1;
        }

        /// <summary>
        /// Compares X and Y separately against closed ranges, and Z is ignored. For example, p(1,1)
        /// with ends (0,2) and (2,0) passes both tests and returns true.
        /// </summary>
        internal static bool IsPointBetweenTwoPoints(XYZ p, XYZ pStart, XYZ pEnd)
        {
            bool cx = (((p.X >= pStart.X) & (p.X <= pEnd.X)) || ((p.X <= pStart.X) & (p.X >= pEnd.X)));
            bool cy = (((p.Y >= pStart.Y) & (p.Y <= pEnd.Y)) || ((p.Y <= pStart.Y) & (p.Y >= pEnd.Y)));
            if (cx && cy)
                return true;
            else
                return false;
        }
              
        /// <summary>
        /// Returns whichever of p0 and p1 is nearer to stkl, and p0 on a tie.
        /// </summary>
        public XYZ GetStartPoint(XYZ p0, XYZ p1, XYZ stkl)
        {
            if (p0.DistanceTo(stkl) > p1.DistanceTo(stkl))
                return p1;
            else
                return p0;
        }

        /// <summary>
        /// Walks the wall's exterior, then interior, side curve and returns the first of p0 or p1
        /// whose vertical line misses that curve, testing p0 first. If both lines hit both curves,
        /// the result stays default(XYZ), which is null.
        /// </summary>
        public XYZ GetStartPointWithPerimeter(Document doc, clWall wl, XYZ p0, XYZ p1)
        {
            XYZ startPt = default(XYZ);
            foreach (Curve cu in GetIntExtCurve(doc, wl))
            {
                List<XYZ> ints = mFunction.GetIntersection(doc, cu, Line.CreateUnbound(p0,new XYZ(0,0,1)));
                List<XYZ> ints1 = mFunction.GetIntersection(doc, cu, Line.CreateUnbound(p1, new XYZ(0, 0, 1)));
                if (!(ints.Any())) { startPt = p0; break; }
                if (!(ints1.Any())) { startPt = p1; break; }
            }
            return  startPt;
        }
        /// <summary>
        /// Returns two horizontal curves taken from the first exterior and the first interior
        /// side-face references, in that order. Either side having no faces makes the [0] index
        /// throw.
        /// </summary>
        public List<Curve> GetIntExtCurve(Document doc, clWall wl)
        {
            var intFaces = HostObjectUtils.GetSideFaces(wl.WW, ShellLayerType.Exterior).ToList();
            var extFaces = HostObjectUtils.GetSideFaces(wl.WW, ShellLayerType.Interior).ToList();
            // Despite the variable names, intFaces holds exterior references, so ext is the
            // exterior curve.
            Curve ext = mGeometricG.ReferenceToHorizontalCurve(doc, intFaces[0]);
            Curve edge = mGeometricG.ReferenceToHorizontalCurve(doc, extFaces[0]);
            List<Curve> res = new List<Curve>();
            res.Add(ext);
            res.Add(edge);
            return res;
        }
        /// <summary>
        /// Mirrors GetNewHybridFace, but the cut loop, start point, base curve and circle test all
        /// come from Res[k + 1], while the probe starts at Res[k]'s end.
        /// </summary>
        internal static CurveLoop GetNewHybridFace2(Document doc, int k, ref List<clWall> Res)
        {
            CurveLoop cl = new CurveLoop();
            List<Curve> crvs = new List<Curve>();
            bool isUp = false;
            iCurve ci1 = Res[k].CR.CorrectCurveReference.NiC();
            iCurve ci2 = Res[k + 1].CR.CorrectCurveReference.NiC();
            if (ci1.C.Distance(ci2.StartPoint()) < ci1.C.Distance(ci2.EndPoint())) isUp = true;

            var pts = mFunction.GetIntersection(doc, Res[k].CR.CorrectCurveReference, Res[k + 1].CR.CorrectCurveReference);
            // A null intersection result returns null, so callers must handle a missing loop.
            if (Information.IsNothing(pts)) return null;
            XYZ interPoint = pts[0];
            XYZ stkl = interPoint.Z0();
            XYZ startPt;
            XYZ point = Res[k].CR.CorrectCurveReference.GetEndPoint(1).Z0();
            Line testLine = Line.CreateBound(point, point + new XYZ(0, 0, 10));
            List<XYZ> circleIntersections = null;
            // A hit makes Res[k + 1]'s end point the start point; otherwise its start point is
            // used.
            if (mFunction.IsIntersectionWithCircle(doc, testLine, Res[k+1].CR.CorrectCurveReference, 0.05, ref circleIntersections))
                startPt = Res[k + 1].CR.CorrectCurveReference.GetEndPoint(1);
            else
            {
                startPt = Res[k + 1].CR.CorrectCurveReference.GetEndPoint(0);
            }
            Line L = Line.CreateUnbound(interPoint, new XYZ(0, 0, 1));

            Curve cirline = Res[k + 1].CR.CorrectCurveReference;
            List<Curve> cirlines = new List<Curve>();
            if (Res[k + 1].CR.CorrectCurveReference.IsCyclic)
            {
                Arc tmp = null;
                foreach (var item in Res[k + 1].crvls[0])
                {
                    if (item.NiC().isArc())
                    {
                        // SplitArcHbrdFce2 is used here instead of SplitArcHbrdFce, with the same
                        // argument order.
                        tmp = (Arc)SplitArcHbrdFce2(isUp, (Arc)cirline, (Arc)item, stkl);
                        break;
                    }
                }
                Curve arc = tmp.NiC().CurveUp();

                foreach (var item in Res[k + 1].crvls[0])
                {
                    iCurve crv = new iCurve(item);
                    if (crv.StartPoint().Z0().DistanceTo(crv.EndPoint().Z0()) < 0.0001) //если все точки на одной линии
                    {
                        if (arc.Distance(crv.StartPoint().Z0()) < 0.01)
                            cirlines.Add(item);
                    }
                    else
                    {
                        //прохожу по курвлупу, ищу точке расстояние между которыми
                        //равно радиусу внешней кривой-это начальная точек
                        var tes = item.NiC().iCurveUp().Tessellate();
                        for (int q = 0, qU = tes.Count - 1; q <= qU; q++)
                        {
                            if (arc.Distance(tes[q]) < 0.01)
                            {
                                cirlines.Add(item);
                                break;
                            }
                        }
                    }
                }

                foreach (var cir in cirlines)
                {

                    var ints = mFunction.GetIntersection(doc, cir, L);

                    if (!ints.Any()) crvs.Add(cir);
                    else
                    switch (cir.GetType())
                    {

                        case Type _ when cir.GetType() == typeof(Line):
                            {
                                // Same arc-length rule as in GetNewHybridFace, measured along
                                // Res[k + 1]'s curve.
                                double dist = mFunction.CreateArcLengthFromStart(startPt, (Arc)cirline);
                                double dist1 = mFunction.CreateArcLengthFromStart(stkl, (Arc)cirline);

                                if (dist > dist1)
                                {
                                    var ln = Line.CreateBound(cir.GetEndPoint(0), ints[0]);
                                    crvs.Add(ln);
                                }
                                else
                                {
                                    var ln = Line.CreateBound(ints[0], cir.GetEndPoint(1));
                                    crvs.Add(ln);
                                }


                                break;
                            }
                        case Type _ when cir.GetType() == typeof(Arc):
                            {
                                var ar = (Arc)SplitArcHbrdFce2(isUp, (Arc)cirline, (Arc)cir, stkl);
                                crvs.Add(ar);
                                break;
                            }
                        case Type _ when cir.GetType() == typeof(HermiteSpline):
                            {
                                var he = CutHermitSpline(doc, cir, stkl, cirline);
                                crvs.Add(he);
                                break;
                            }
                    }

                }



            }
            else //если прямая - перемещаю точку входа на курвлуп к началу.
            {

                // The straight branch trims the loop that DeleteLeftLines returns for Res[k + 1].
                cirlines = DeleteLeftLines(doc, startPt, stkl, Res[k + 1]);

                foreach (var cir in cirlines)
                {
                    var ints = mFunction.GetIntersection(doc, cir, L);
                    if (!ints.Any()) crvs.Add(cir);
                    else
                    switch (cir.GetType())
                    {
                        case Type _ when cir.GetType() == typeof(Line):
                            {
                                if (IsPointBetweenTwoPoints(cir.GetEndPoint(0), startPt, stkl))
                                {
                                    var ln = Line.CreateBound(cir.GetEndPoint(0), ints[0]);
                                    crvs.Add(ln);
                                }
                                else
                                {
                                    var ln = Line.CreateBound(ints[0], cir.GetEndPoint(1));
                                    crvs.Add(ln);
                                }
                                break;
                            }
                    }

                }
            }            
            
            // Finishes exactly like GetNewHybridFace: the pieces go through AddLines and then into
            // a CurveLoop with false.
            crvs = (List<Curve>)AddLines(crvs);
            cl = crvs.ListOfCurvToCurveLoop(false);
            return cl;
        }
        #endregion     
    }
}
