/*
 * Builds the flattened (unrolled) geometry of one wall in a chain of walls, and gathers the
 * railings and grids that go with it for drawing in views. GeometryCalculate works out the wall's
 * horizontal start offset pStartX from the previous wall, less any overlap found by Lapping and
 * CalculateOverLen. It then maps the base frame, opening frames, paint face loops and foundation
 * curves onto a straight line with mFunction.PointsFromCrvToLn using that offset.
 * RailingInitialization and DrawGrid read pStartX, and RailingInitialization also reads
 * BaseFrame3D, so GeometryCalculate must run before them. The other helpers test whether curve
 * lists lie inside one another and split ground loops around openings.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using CrossSection;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.Linq;
using FenriTro.Refactoring.FoundationNS;
using static Microsoft.VisualBasic.Interaction;

namespace prjUE
{
    public partial class clWall
    {
        /// <summary>
        /// Walls have to be processed in chain order, because PrewWall's pStartX and pStartXExist
        /// are read here. When OnlyCRVZ0Calculate is true the method returns at once and changes no
        /// state. With no previous wall the offset starts at 0.
        /// </summary>
        public void GeometryCalculate(clWall PrewWall = null, bool OnlyCRVZ0Calculate = false)
        {
            if (OnlyCRVZ0Calculate)
                return;

            // Определить стартовую точку,
            pStartX = 0d;

            // если есть предыдущая стена то определяем стартовую точку и добавляем
            if (!Information.IsNothing(PrewWall))
            {
                // Example: previous pStartX 10 and previous reference length 5 give 15. If Lapping
                // finds 0.3 of overlap between the two reference curves, the result is 14.7.
                pStartX = PrewWall.pStartX + PrewWall.CR.CorrectCurveReference.Length;
                double L = Lapping(mGeometricG.NiC(PrewWall.CR.CorrectCurveReference), mGeometricG.NiC(CR.CorrectCurveReference));
                pStartX -= L;

                // pStartXExist adds up WLC lengths along the chain with no lapping or overlap
                // correction, so it can drift from pStartX.
                pStartXExist = PrewWall.pStartXExist + PrewWall.WLC.Length;

                // When the previous wall is flagged as overlapping, the length between this wall's
                // start and the previous wall's end is also subtracted. If one curve is an arc and
                // the other is not, neither branch runs and OverlapL stays 0.
                if (PrewWall.isOverlap)
                {
                    double OverlapL = 0d;

                    if (PrewWall.CR.CorrectCurveReference.IsCyclic & CR.CorrectCurveReference.IsCyclic)
                    {
                        XYZ C = PrewWall.CR.CorrectCurveReference.GetEndPoint(0);
                        XYZ B = CR.CorrectCurveReference.GetEndPoint(1);
                        XYZ A  = CR.CorrectCurveReference.GetEndPoint(0);

                        // Arc.Create takes two end points and a point on the arc, so C1 runs from
                        // the previous wall's start to this wall's end through this wall's start.
                        // D1 is the stretch of that circle from this wall's start to the previous
                        // wall's end, and its length is the overlap. If no curve comes back, the
                        // overlap stays 0.
                        Arc C1 = Arc.Create(C, B, A);
                        var B1 = CR.CorrectCurveReference.GetEndPoint(0);
                        var A1 = PrewWall.CR.CorrectCurveReference.GetEndPoint(1);
                        Arc D1 = (Arc)mFunction.CreateCrvBy2Points(doc, B1, A1, C1);
                        if (!Information.IsNothing(D1))
                            OverlapL = D1.Length;
                    }

                    if (!PrewWall.CR.CorrectCurveReference.IsCyclic & !CR.CorrectCurveReference.IsCyclic)
                    {
                        var B1 = CR.CorrectCurveReference.GetEndPoint(0);
                        var A1 = PrewWall.CR.CorrectCurveReference.GetEndPoint(1);
                        // For straight walls the overlap is the plain distance between this wall's
                        // start and the previous wall's end.
                        OverlapL = B1.DistanceTo(A1);
                    }

                    pStartX -= OverlapL;
                }
            }

            // The first loop in crvls is taken as the outer frame, after very short curves are
            // removed. BaseFrame3D keeps clones taken before flattening, because BaseFrame is
            // overwritten in place further down.
            BaseFrame = mGeometricG.DelSmallCurves(crvls[0].ToList());

            int loopTo = BaseFrame.Count - 1;

            for (int i = 0; i <= loopTo; i++)
                BaseFrame3D.Add(BaseFrame[i].Clone());

            int loopTo1 = crvls.Count - 1;

            // Every loop after index 0 is treated as an opening.
            for (int i = 1; i <= loopTo1; i++)
                OpeningFrames.Add(crvls[i].ToList());

            if (!isTorc)
                InitFaceSplitter();

            // Заполняем Foundation пересечениями
            if (!Information.IsNothing(WW))
            {
                // Foundation curves are kept in two forms: Frame3D as built from the wall, and
                // Frame2D holding the same curves mapped with the same offset as the wall's own
                // frames.
                foundation = new Foundation(WW, CR.CorrectCurveReference);

                int loopTo2 = foundation.Frame3D.Count - 1;

                for (int i = 0; i <= loopTo2; i++)
                {
                    Curve C = mFunction.PointsFromCrvToLn(doc, foundation.Frame3D[i], CR.CorrectCurveReference, pStartX);
                    foundation.Frame2D.Add(C);
                }
            }

            // теперь сдвигаем опенинги и грани обшивки 

            int loopTo3 = OpeningFrames.Count - 1;

            for (int i = 0; i <= loopTo3; i++)
            {
                int loopTo4 = OpeningFrames[i].Count - 1;

                for (int j = 0; j <= loopTo4; j++)
                {
                    // Each opening curve is replaced in its own slot, so the opening loops keep
                    // their order and size.
                    Curve C = mFunction.PointsFromCrvToLn(doc, OpeningFrames[i][j], CR.CorrectCurveReference, pStartX);
                    OpeningFrames[i][j] = C;
                }
            }


            int loopTo5 = PaintFrames.Count - 1;

            for (int i = 0; i <= loopTo5; i++)
            {
                int loopTo6 = PaintFrames[i].FaceCurveloops.Count - 1;

                for (int j = 0; j <= loopTo6; j++)
                {
                    // Each paint face loop is copied to a list, mapped curve by curve, and rebuilt
                    // into a CurveLoop written back to the same index.
                    List<Curve> lst = PaintFrames[i].FaceCurveloops[j].ToList();
                    var List = new List<Curve>();
                    int loopTo7 = lst.Count - 1;

                    for (int k = 0; k <= loopTo7; k++)
                    {
                        Curve C = mFunction.PointsFromCrvToLn(doc, lst[k], CR.CorrectCurveReference, pStartX);
                        List.Add(C);
                    }

                    PaintFrames[i].FaceCurveloops[j] = mFunction.ListOfCurvToCurveLoop(List, false);
                }
            }


            int loopTo8 = BaseFrame.Count - 1;

            for (int i = 0; i <= loopTo8; i++)
            {
                // The base frame is mapped last. After this, BaseFrame holds 2D curves, while
                // BaseFrame3D still holds the 3D originals.
                Curve C = mFunction.PointsFromCrvToLn(doc, BaseFrame[i], CR.CorrectCurveReference, pStartX);
                BaseFrame[i] = C;
            }

            // The helper works on the mapped BaseFrame list itself, not on a copy.
            RemoverNullLineFromListWithProlongationLineBeforeNullToAfterNull.Run(BaseFrame);
        }

        /// <summary>
        /// Returns 0 when the curves already meet end-to-start in XY, in either order. Otherwise it
        /// checks whether one curve's end lies on the other curve (within eps) without touching its
        /// start point, meaning the end runs inside it. It then measures that overlap, with the
        /// roles swapped for the second check.
        /// </summary>
        public double Lapping(iCurve iC1, iCurve iC2, double eps = 0.01d)
        {
            if ((mFunction.XYCompare(iC1.EndPoint(), iC2.StartPoint())) || (mFunction.XYCompare(iC1.StartPoint(), iC2.EndPoint())))
                return 0;

            // Case where iC1's end lies inside iC2: for example, iC1 ends 0.5 past iC2's start, on
            // iC2.
            if (iC2.StartPoint().DistanceTo(iC1.EndPoint()) > eps)
                if (iC2.Distance(iC1.EndPoint()) < eps)
                    return CalculateOverLen(iC1, iC2);

            // Mirror case: iC2's end lies inside iC1.
            if (iC1.StartPoint().DistanceTo(iC2.EndPoint()) > eps)
                if (iC1.Distance(iC2.EndPoint()) < eps)
                    return CalculateOverLen(iC2, iC1);

            return 0;
        }

        /// <summary>
        /// Curves of mixed kinds (one arc and one line) fall through both branches and return 0.
        /// </summary>
        public double CalculateOverLen(iCurve ic1, iCurve ic2)
        {
            double ret = default;

            if (ic1.isArc() & ic2.isArc())
            {
                XYZ aa = ic1.StartPoint();
                XYZ bb = ic2.EndPoint();
                XYZ cc = ic2.StartPoint();

                // f is the circle through ic1's start and ic2's end that passes through ic2's
                // start. c2 follows f from ic2's start to ic1's end. The result is ic2's length
                // minus how far c2 is longer than ic1. If c2 has no curve, 0 is returned.
                Arc f = Arc.Create(aa, bb, cc);

                XYZ dd = ic2.StartPoint();
                XYZ ee = ic1.EndPoint();

                iCurve c2 = new iCurve(dd, ee, f);

                if (!Information.IsNothing(c2.C))
                    ret = ic2.Length() - (c2.Length() - ic1.Length());
            }

            if (ic1.isLine() & ic2.isLine())
            {
                XYZ p1 = ic2.StartPoint();
                XYZ p2 = ic1.EndPoint();
                // Lines: the overlap is the distance from ic2's start back to ic1's end. Example:
                // ic1 from (0,0) to (5,0) and ic2 from (4,0) to (9,0) give 1.
                ret = p1.DistanceTo(p2);
            }

            return ret;
        }

        /// <summary>
        /// Collects the railings to draw with this wall into lRailing. It also records pairs of
        /// overlapping railings in ParTransf. The return value is always null. Nothing happens when
        /// WW is null.
        /// </summary>
        public object RailingInitialization(bool DrawRailingWithBigOffset, ref List<clWarningRailingTransfer> ParTransf, View3D V3D)
        {
            var V3D1 = V3D;

            XYZ MoveRailingsToThatPoint = new XYZ(pStartX, 0d, 0d);

            if (!Information.IsNothing(WW))
            {
                // Only railings that the collector returns for V3D and that have a path are
                // candidates for the geometric match.
                var lstAllRailingsInProject = (from Railing f in new FilteredElementCollector(doc, V3D1.Id).OfClass(typeof(Railing))
                                               where f.GetPath() is not null
                                               select f).ToList();
                
                List<Railing> lstRailingToHost = new List<Railing>();

                double SuperiorZ = WW.get_BoundingBox(V3D1).Max.Z;
                var IsZZero = true;

                int loopTo = lstAllRailingsInProject.Count - 1;

                for (int i = 0; i <= loopTo; i++)
                {
                    double InferiorZ = lstAllRailingsInProject[i].get_BoundingBox(V3D1).Min.Z;

                    // A railing is kept when its path runs along the wall in plan and its Z range
                    // is close to the wall's Z range.
                    if (IsOneTraektory(lstAllRailingsInProject[i], WW ))
                    {
                        if (IsRailingBBInWallBB(lstAllRailingsInProject[i].get_BoundingBox(V3D1), WW.get_BoundingBox(V3D1)) == false)
                            continue;
                        lstRailingToHost.Add(lstAllRailingsInProject[i]);
                    }
                }

                List<Railing> lstAllRailingToWall;
                // Railings hosted on WW are gathered across the whole document, not only from V3D.
                lstAllRailingToWall = (from Railing f in new FilteredElementCollector(doc).OfClass(typeof(Railing)) where f.HostId == WW.Id select f).ToList();

                int loopTo2 = lstAllRailingToWall.Count - 1;

                
                for (int i = 0; i <= loopTo2; i++)
                {
                    // A hosted railing already picked up by the geometric test is skipped, so it
                    // is neither added twice nor reported.
                    if (lstRailingToHost.Select(f => f.Id).Contains(lstAllRailingToWall[i].Id)) // если перила уже добавленны то не добавляем
                        continue;

                    // lstRailingToHost grows as hosted railings are appended below, so each hosted
                    // railing is also compared with the hosted railings added before it. Each
                    // overlapping pair is reported as (hosted id, neighbour id).
                    for (int j = 0; j <= lstRailingToHost.Count - 1; j++)
                    {
                        var lstHost = lstAllRailingToWall[i].GetPath().ToList();
                        var lstNear = lstRailingToHost[j].GetPath().ToList();

                        if (isOverlapTwoPathes(lstHost, lstNear))
                        {
                            var di = new clWarningRailingTransfer();
                            di.par1 = lstAllRailingToWall[i].Id.ToString();
                            di.par2 = lstRailingToHost[j].Id.ToString();
                            ParTransf.Add(di);
                        }
                    }

                    lstRailingToHost.Add(lstAllRailingToWall[i]);
                }

                int loopTo4 = lstRailingToHost.Count - 1;

                for (int i = 0; i <= loopTo4; i++)
                {
                    var c = mFunction.CurveUp(CR.CorrectWLC, 0);
                    // Each railing gets the wall line dropped to Z 0, the shift (pStartX, 0, 0)
                    // and half the wall width. Only railings whose bNeedDraw comes back true are
                    // kept.
                    var cr = new clRailing(doc, uiapp, lstRailingToHost[i].Id, c, MoveRailingsToThatPoint, WW.Width / 2d, DrawRailingWithBigOffset, BaseFrame3D, CR.CorrectCurveReference, WW, CR.CorrectCurveReference, V3D1);
                    if (cr.bNeedDraw)
                        lRailing.Add(cr);
                }
            }
            return null;
        }

        /// <summary>
        /// Tests Z only; X and Y are ignored. The margin is 2 × 0.328084 = 0.656168. Example: for a
        /// wall spanning Z 0 to 10, a railing starting at 10.5 passes, and one starting at 10.7 is
        /// rejected.
        /// </summary>
        public bool IsRailingBBInWallBB(BoundingBoxXYZ RailBB, BoundingBoxXYZ WallBB)
        {
            var delta = 2d * 0.328084d;
            if (WallBB.Max.Z + delta < RailBB.Min.Z)
                return false;

            if (WallBB.Min.Z - delta > RailBB.Max.Z)
                return false;

            return true;
        }

        /// <summary>
        /// Returns true at the first pair of segments that iCurve.IsOverlap reports as overlapping
        /// with tolerance 0.05. An empty list gives false.
        /// </summary>
        public bool isOverlapTwoPathes(List<Curve> lstHost, List<Curve> lstNear)
        {
            for (var i = 0; i <= lstHost.Count - 1; i++)
            {
                var ti = mGeometricG.NiC(lstHost[i]);
                for (var j = 0; j <= lstNear.Count - 1; j++)
                    if (ti.IsOverlap(mGeometricG.NiC(lstNear[j]), 0.05))
                        return true;
            }

            return false;
        }

        /// <summary>
        /// The wall curve and the path segments are dropped to Z 0. Each segment is sampled with
        /// step 0.164042, and a point counts as near when it is closer to the wall curve than half
        /// the width plus 0.1. Example: width 0.8 gives a limit of 0.5. The method returns true at
        /// the second near point, counted across all segments.
        /// </summary>
        public bool IsOneTraektory(Railing rail, Wall ww)
        {
            var delta = ww.Width / 2d + 0.1d;
            var lstRebra = rail.GetPath().ToList();
            var iWW = new iCurve(ww);
            int countNear = 0; // стены могут быть рядом 

            iWW = iWW.iCurveUp(0);
            for (var i = 0; i <= lstRebra.Count - 1; i++)
            {
                var lstPoints = mGeometricG.NiC(lstRebra[i]).iCurveUp(0).MagicTessellate(0.164042);
                for (var j = 0; j <= lstPoints.Count - 1; j++)
                {
                    if (iWW.C.Distance(lstPoints[j]) < delta)
                        countNear += 1;
                    if (countNear > 1)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// For elliptical walls, both WLC and CrvZ0 are replaced by arcs through their end points
        /// and their second tessellation point, dropped to Z 0. For all walls, the step from C1's
        /// midpoint toward C2's midpoint is scaled by 3R (the radius for arcs, the length
        /// otherwise) to give T. The answer depends on whether the arc through C2's ends and T
        /// turns clockwise, which makes it false, or not, which makes it true.
        /// </summary>
        public bool IsRighhtXDirectionNone()
        {
            Curve C1, C2;

            if (mGeometricG.NiC(WLC).isEllipse())
            {
                C1 = mFunction.CurveUp(Arc.Create(WLC.GetEndPoint(0), WLC.GetEndPoint(1), WLC.Tessellate()[1]), 0d,"IsRighhtXDirection");
                C2 = mFunction.CurveUp(Arc.Create(CrvZ0.GetEndPoint(0), CrvZ0.GetEndPoint(1), CrvZ0.Tessellate()[1]), 0d, "IsRighhtXDirection");
            }
            else
            {
                C1 = WLC;
                C2 = CrvZ0;
            }

            XYZ PC; XYZ PC2;
            double R;
            if (C1.IsCyclic)
            {
                Arc A = (Arc)C1;
                R = A.Radius;
                PC = C1.Evaluate(0.5d, true);
                PC2 = C2.Evaluate(0.5d, true);
            }
            else
            {
                PC = (C1.GetEndPoint(0) + C1.GetEndPoint(1)) / 2d;
                PC2 = (C2.GetEndPoint(0) + C2.GetEndPoint(1)) / 2d;
                R = C1.Length;
            }
            XYZ PC3 = (PC2 - PC).Normalize();
            Line L = Line.CreateBound(PC2, PC2 + new XYZ(100d, 0d, 0d));

            XYZ V = PC3.Multiply(3 * R);
            XYZ T = PC + V;

            Arc A1 = Arc.Create(C2.GetEndPoint(0), C2.GetEndPoint(1), T);

            if (mFunction.IsClockWise(A1))
                return false;
            return true;
        }

        /// <summary>
        /// Each point of each grid in lGrid is lifted into a 50-unit vertical line and mapped onto
        /// the unrolled line at Z 0 with pStartX. The mapped start X becomes the horizontal
        /// placement. Grids whose Id is in lstDrowedGrid are skipped; this method does not add to
        /// that list.
        /// </summary>
        public void DrawGrid(ViewSection ew, UIApplication uiapp, bool isXYChange, double maxZ, double minZ, List<ElementId> lstDrowedGrid)
        {
            int loopTo = lGrid.Count - 1;

            for (int i = 0; i <= loopTo; i++)
            {
                int loopTo1 = lGrid[i].lstPoint.Count - 1;

                for (int j = 0; j <= loopTo1; j++)
                {
                    if (lstDrowedGrid.Contains(lGrid[i].Id))
                         continue;

                    var p1 = new XYZ(lGrid[i].lstPoint[j].X, lGrid[i].lstPoint[j].Y, lGrid[i].lstPoint[j].Z + 50d);
                    Line L1 = Line.CreateBound(lGrid[i].lstPoint[j], p1);
                    Line L2 = (Line)mFunction.PointsFromCrvToLn(doc, L1, mFunction.CurveUp(CR.CorrectCurveReference,0), pStartX);
                    XYZ P0 = L2.GetEndPoint(0);

                    var g = new Cls_Axis.Cls_Axis();
                    ElementId eid = null;
                    // Grid_modify hands back a family id through eid. The family's first symbol is
                    // activated if needed and placed in its own transaction, one instance per
                    // point. The axes are swapped when isXYChange is set, and Length is set to the
                    // Z span.
                    if (g.Grid_modify(doc, uiapp, lGrid[i].Id, ref eid))
                    {
                        if (!Information.IsNothing(eid))
                        {
                            Family f = (Family)doc.GetElement(eid);
                            FamilySymbol fs = (FamilySymbol)doc.GetElement(f.GetFamilySymbolIds().ElementAtOrDefault(0));
                            Transaction t = new(doc, "Insert Grid");
                            t.Start();
                            if (fs.IsActive == false) fs.Activate();
                            //The symbol should be activate

                            FamilyInstance fi;
                            if (isXYChange)
                                fi = doc.Create.NewFamilyInstance(new XYZ(0d, P0.X, minZ), fs, ew);
                            else
                                fi = doc.Create.NewFamilyInstance(new XYZ(P0.X, 0d, minZ), fs, ew);

                            fi.LookupParameter("Length").Set(maxZ - minZ);
                            t.Commit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Casts a ray along +X from each sub curve's start point to just past the largest X of
        /// MainLst. It returns true when, for one main curve taken alone, every ray crosses it an
        /// odd number of times. The intersection helper is chosen by application version: below
        /// 2027 uses the older one.
        /// </summary>
        public bool OldIsCurveListInsideOtherCurveList(List<Curve> Sublst, List<Curve> MainLst)
        {
            var maxY = MainLst.Select(f => Math.Max(f.GetEndPoint(0).X, f.GetEndPoint(1).X)).Max() + 1;

            foreach (var Cr in MainLst)
            {
                int CountCross = 0;

                foreach (var Cr2 in Sublst)
                {
                    var p1 = Cr2.GetEndPoint(0);
                    var L1 = Line.CreateBound(p1, new XYZ(maxY, p1.Y, p1.Z));

                    List<XYZ> Lst = new List<XYZ>();
                    var VersionRvt = Convert.ToInt32(doc.Application.VersionNumber);
                    if (VersionRvt < 2027)
                        Lst = GeomUtils.GetCurvesPointsOld(L1, Cr);
                    else
                    {
                        Lst = GeomUtils.GetCurvesPointsNew(L1, Cr);
                    }

                    if (Lst.Any() && Lst.Count % 2 == 1)
                        CountCross += 1;
                }

                if (CountCross == Sublst.Count)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Every sub curve's start point must pass isPointInsideCurveList, with a bound 1 below the
        /// smallest X of MainLst. The first point that fails gives false, and an empty Sublst gives
        /// true.
        /// </summary>
        public bool IsCurveListInsideOtherCurveList(List<Curve> Sublst, List<Curve> MainLst)
        {
            var minY = MainLst.Select(f => Math.Min(f.GetEndPoint(0).X, f.GetEndPoint(1).X)).Min() - 1;

            int Count = 0;

            foreach (var Cr2 in Sublst)
            {
                var p1 = Cr2.GetEndPoint(0);

                if (!isPointInsideCurveList(p1, MainLst, minY))
                    return false;

            }

            return true;
        }

        /// <summary>
        /// An opening is added once for every ground loop that contains it, so an opening inside
        /// two loops appears twice.
        /// </summary>
        public List<CurveLoop> GetGroundOpeningFrames(List<CurveLoop> GroundLoops)
        {
            var lstRet = new List<CurveLoop>();
            foreach (var CL in OpeningFrames)
            {
                var SubLst = CL.ToList();

                foreach (CurveLoop cl in GroundLoops)
                {
                    var MainLst = cl.ToList();
                    if (IsCurveListInsideOtherCurveList(SubLst, MainLst))
                        lstRet.Add(mFunction.ListOfCurvToCurveLoop(CL, false));
                }
            }

            return lstRet;
        }
        public List<CurveLoop> ExceptFrames(List<CurveLoop> lstMain, List<CurveLoop> lstExcept)
        {
            List<CurveLoop> ret = default;

            for (var i = 0; i <= lstMain.ToList().Count - 1; i++)
            {
                CurveLoop ListMain = lstMain.ToList()[i];

                for (var j = 0; j <= ListMain.ToList().Count - 1; j++)
                {
                    CurveLoop ListExcept = lstExcept.ToList()[i];
                    Curve SubM = ListMain.ToList()[j];
                    Curve SubE = ListExcept.ToList()[j];

                    if (SubM.Equals(SubE))
                    {

                    }
                }
            }

            return ret;
        }



        /// <summary>
        /// GroundList is shared by all openings of the same ground loop, so whatever
        /// SplitTwoCurveLists leaves in it carries into the next opening. One loop is produced for
        /// each ground loop and opening pair, and Ground is replaced with these. With no openings,
        /// Ground ends up empty.
        /// </summary>
        public List<CurveLoop> SetOpening(ref List<CurveLoop> Ground, List<List<Curve>> OpeningFrames)
        {
            List<CurveLoop> ret = default;

            var lstGround = new List<CurveLoop>();

            foreach (var Loop in Ground)
            {
                var GroundList = Loop.ToList();
                foreach (var OpenFrame in OpeningFrames)
                {
                    List<Curve> OpeningFam = OpenFrame.ToList();
                    SplitTwoCurveLists(ref GroundList, ref OpeningFam);

                    var lstIcurv = RemoveAndAddPoints(GroundList, OpeningFam);

                    var cl = mFunction.ListOfCurvToCurveLoop(lstIcurv, false);

                    lstGround.Add(cl);
                }
            }

            Ground = lstGround;

            return ret;
        }
    }
}
