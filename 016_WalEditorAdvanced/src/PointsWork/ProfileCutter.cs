/*
 * Flattens a wall's contour points into a profile laid out along the wall, sets the Z of points at
 * curve ends from their neighbours, and returns the points of one chosen curve. Cut adds the ends
 * of the curves to the points and records each end that was new as a cut point. It groups the
 * points by the curves they lie on in plan, then unfolds each group so that X grows by the running
 * length of the curves before it. The unfolded points are sorted by X and reduced to one per X.
 * Each cut point then gets a Z on the line between its neighbours, and Gather copies those Z
 * values back onto the chosen curve's 3D points.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using WalEditorAdvanced;
using System.Linq;

namespace WalEditorAdvanced.PointsWork
{
    internal static class ProfileCutter
    {
        /// <summary>
        /// Cut sets this from the application's short curve tolerance on every call. It is static
        /// state, so it holds the value from the latest Cut.
        /// </summary>
        static double sz;

        public static List<XYZ> Cut(Document doc, iCurve topBottomSpot, List<XYZ> contourSegmentPoints, List<iCurve> contourSegmentCurves)
        {
            // AddCurveEnds replaces and appends entries of points, so it works on the list from
            // Fn.Clone rather than on contourSegmentPoints.
            var points = Fn.Clone (contourSegmentPoints);
            sz = doc.Application.ShortCurveTolerance;
            var result = new List<XYZ>();
            var pointsCutted = new List<Points3D2D>();

            // This must run before GroupByCurves so the curve ends get grouped, and it must fill
            // pointsCutted before Unfold sets their p2D.
            AddCurveEnds(doc, ref points, contourSegmentCurves, ref pointsCutted);

            var personalPoints = GroupByCurves(points, contourSegmentCurves);

            var flatCurves = new List<iCurve> ();
            var strictPoints = new List<XYZ> ();
            Unfold(contourSegmentCurves, personalPoints, ref flatCurves, ref strictPoints, ref pointsCutted);


            // GroupByCurves adds a point on a shared end to each curve it touches, so after
            // sorting along the wall the same X can appear more than once.
            strictPoints = strictPoints.OrderBy(pnt => pnt.X).ToList();



            RemoveSameX(ref strictPoints);

            // Runs only after sorting and thinning, because AlignCutPoints finds neighbours by
            // index and expects one point per X.
            AlignCutPoints(pointsCutted, ref strictPoints);
            
            Gather(topBottomSpot, result, pointsCutted, personalPoints, strictPoints);
            
            return result;
        }
        
        /// <summary>
        /// Emits the points of baseCrv in their stored order. A point that matches a cut point in
        /// plan takes the levelled Z of the unfolded point at that cut point's unfolded position, and any other point
        /// keeps its own Z. First() throws if baseCrv has no group.
        /// </summary>
        private static void Gather(iCurve baseCrv, List<XYZ> points, List<Points3D2D> mergered, List<PointsiCurve> personalPoints, List<XYZ> strictPoints)
        {
            var pc = personalPoints.Where(i => baseCrv.IsEqual(i.iC)).First();
            for (int j = 0; j < pc.points.Count; j++)
            {
                var pnt = Fn.Z00(pc.points[j]);
                var mp = mergered.Where(i => Fn.XYCompare(pnt, i.p3D, 1));
                if (mp.Any())
                {
                    // The unfolded points hold X along the wall, not plan XY, so the cut point's
                    // unfolded position is matched instead.
                    var pntB = strictPoints.Where(i => Fn.XYCompare(mp.First().p2D, i, 1)).First().Z;
                    points.Add(Fn.ZUpp(pc.points[j], pntB));
                }
                else
                {
                    points.Add(pc.points[j]);   
                }
            }

        }


        /// <summary>
        /// Walks from the end so that RemoveAt never shifts an index still to be checked. In a run
        /// of equal X the first point in sorted order stays. X is compared exactly, so two values
        /// that differ only by rounding both remain.
        /// </summary>
        private static void RemoveSameX(ref List<XYZ> strictPoints)
        {
            for (int i = strictPoints.Count-1; i > 0; i--)
            {
                if(strictPoints[i].X == strictPoints[i-1].X)
                {
                    strictPoints.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Sets the Z of each interior cut point from the nearest previous point and the next point
        /// that is not a cut point, or the last point. The first and last points are never changed.
        /// The loop writes back into strictPoints, so a later cut point uses the already adjusted
        /// point before it as pH.
        /// </summary>
        private static void AlignCutPoints(List<Points3D2D> mergered, ref List<XYZ> strictPoints)
        {
            for (int i = 1; i < strictPoints.Count - 1; i++)
            {
                var pnt = strictPoints[i];
                if (IsContained(mergered, pnt))
                {
                    var pH = strictPoints[i - 1];
                    var pntM = strictPoints[i];
                    int j = i+1;
                    // Skips a run of consecutive cut points. The run stops at the last point.
                    for ( ; j < strictPoints.Count - 1 && IsContained(mergered, strictPoints[j]) ; j++) { }
                    var pK = strictPoints[j];

                    // When both neighbours share a height, the cut point simply takes that height.
                    if (pH.Z == pK.Z)
                    {
                        strictPoints[i] = Fn.ZUpp(pntM, pH.Z);
                        continue;
                    }


                    // cH joins the two neighbours, and cK stands at pntM's position spanning pH's
                    // Z to pK's Z. Their crossing gives pntM a Z on the straight line from pH to
                    // pK. For example, pH at X 0, Z 10 and pK at X 4, Z 14 with pntM at X 1 give Z
                    // 11.
                    var cH = new iCurve(Fn.YZChange(pH), Fn.YZChange (pK));
                    var cK = new iCurve(Fn.YZChange(Fn.ZUpp (pntM,pH.Z)), Fn.YZChange( Fn.ZUpp(pntM, pK.Z)));
                    strictPoints[i] = Fn.YZChange ( Fn.IntersectionWithMathMetod(cH, cK));

                }
            }
        }


        /// <summary>
        /// Cut points with no p2D never match here. These are ends whose plan position matched no
        /// grouped point in Unfold.
        /// </summary>
        private static bool IsContained(List<Points3D2D> mergered, XYZ pnt)
        {
            return mergered.Any(i => i.p2D != null && Fn.XYCompare(i.p2D, pnt));
        }

        private static void AddCurveEnds(Document doc, ref List<XYZ> bottomPoints, List<iCurve> crvs, ref List<Points3D2D> pointsCutted)
        {
            for (int i = 0; i < crvs.Count; i++)
            {
                var p0 = crvs[i].StartPoint();
                var p1 = crvs[i].EndPoint();
                AddOrLiftPoint(ref bottomPoints, p0, ref pointsCutted);
                AddOrLiftPoint(ref bottomPoints, p1, ref pointsCutted);
            }
        }

        /// <summary>
        /// If a point already sits at pnt3D's plan position, the first such point takes pnt3D's
        /// position but keeps its own Z, and nothing is recorded as cut. Otherwise pnt3D is
        /// appended and recorded as a cut point with no p2D yet. So the shared end of two curves is
        /// added only on its first visit.
        /// </summary>
        private static void AddOrLiftPoint(ref List<XYZ> pntsX, XYZ pnt3D, ref List<Points3D2D> pointsCutted)
        {
            var sameXPnts = pntsX.Select((pt, idx) => new { idx, pt }).Where(x => Fn.XYCompare(x.pt, pnt3D)).ToList();
            if (sameXPnts.Count > 0)
            {
                pntsX[sameXPnts[0].idx] = Fn.ZUpp(pnt3D, pntsX[sameXPnts[0].idx].Z);
            }
            else
            {
                pntsX.Add(pnt3D);
                var newPnt = new Points3D2D();
                newPnt.p3D = pnt3D;
                pointsCutted.Add(newPnt);
            }
        }


        /// <summary>
        /// Lays the curves end to end, with k holding the summed length of the curves already done.
        /// For curves of length 3, 5 and 2, the second starts at 3 and the third at 8. The code
        /// reads pnts2D[j] as the projection of pnts3D[0][j]. A cut point found in several groups
        /// keeps the p2D from the last curve that holds it.
        /// </summary>
        private static void Unfold(List<iCurve> crvsSource, List<PointsiCurve> crvsRes, ref List<iCurve> resultCurve, ref List<XYZ> newPoints, ref List<Points3D2D> pointsCutted)
        {
            var k = 0.0;

            for (int i = 0; i < crvsSource.Count; i++)
            {
                resultCurve.Add (Fn.ProjectCurveTo2D(crvsSource[i], crvsSource[i].iCurveUp(0,string.Empty), k));

                var pnts3D = crvsRes.Where(c => c.iC.IsEqual(crvsSource[i])).Select(c => c.points).ToList();
                List<XYZ> pnts2D;
                if (pnts3D.Count > 0)
                {
                    pnts2D = new List<XYZ>();
                    pnts2D.AddRange(Fn.ProjectProfileTo2D(pnts3D[0], crvsSource[i], k));
                    newPoints.AddRange(pnts2D);
                    for (int j = 0; j < pnts3D[0].Count; j++)
                    {
                        var inPnt3d = pnts3D[0][j];
                        var cutPnts = pointsCutted.Select((pt, idx) => new { idx, pt }).Where(x => Fn.XYCompare(x.pt.p3D, inPnt3d)).ToList();
                        if (cutPnts.Count > 0)
                        {
                            pointsCutted[cutPnts[0].idx].p2D = pnts2D[j];
                        }
                    }
                }
                k += crvsSource[i].Length();
            }
        }

        /// <summary>
        /// Groups the points of pnts[] by the curves of crvs[] that lie within tolerance of them in plan
        /// </summary>
        private static List<PointsiCurve> GroupByCurves(List<XYZ> pnts, List<iCurve> crvs)
        {
            // 1 find the closest to pnt crv
            List<PointsiCurve> result = new();
            // The distance is measured in plan: the point is dropped to Z 0 and the curve is
            // compared at Z 0.
            double sensitivity = 0.001;
            for (int i = 0; i < pnts.Count; i++)
            {
                var l = Line.CreateUnbound(pnts[i], XYZ.BasisZ);
                for (int j = 0; j < crvs.Count; j++)
                {
                    // 2 check if closest crv is too far
                    if (crvs[j].iCurveUp(0, string.Empty).Distance(Fn.Z00(pnts[i]))< sensitivity)
                    {
                        // 3 check if this pnts already placed
                        var sameCrvIndxs = result.Select((pt, idx) => new { idx, pt }).Where(x => x.pt.iC.IsEqual( crvs[j])).ToList();
                        // A point near several curves, such as a shared end, is added to each of
                        // their groups. A curve with no point near it gets no group, and Gather's
                        // First() throws for such a curve.
                        if (sameCrvIndxs.Count > 0)
                        {
                            result[sameCrvIndxs[0].idx].points.Add(pnts[i]);
                        }
                        else
                        {
                            var newPairPnts = new PointsiCurve();
                            newPairPnts.points.Add (pnts[i]);
                            newPairPnts.iC = crvs[j];
                            result.Add(newPairPnts);
                        }
                    }
                }
            }
            return result;
        }
    }
}
