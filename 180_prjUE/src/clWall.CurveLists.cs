/*
 * Combines and tidies curve lists that are treated as closed loops. SplitTwoCurveLists cuts two
 * lists at the points where they cross, and the inside tests decide which curves and points of one
 * list lie on or inside the loop of the other. RemoveAndAddPoints uses those tests to merge two
 * lists into one contour, and it edits its first argument while doing so. The inside tests cast
 * bound lines from a point and count distinct crossings, choosing the old or new GeomUtils
 * intersection call by the host application's version number. The class also merges curves in
 * ForwardEarth and fills PaintFrames with face splitters for the face behind CR.CorrectReference,
 * using the shared doc field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using static Autodesk.Revit.DB.SpecTypeId;
using Reference = Autodesk.Revit.DB.Reference;
using static Autodesk.Revit.DB.SpecTypeId.Reference;

namespace prjUE
{
    public partial class clWall
    {
        /// <summary>
        /// Drops curves of A that touch points lying inside B, appends curves of B that touch
        /// points lying inside A, and removes curves of A that lie inside B's loop. It then filters
        /// duplicates and passes the result through clCurveLoop.GetCountur. lstA is changed in
        /// place, so the caller's list no longer holds its original curves.
        /// </summary>
        public List<Curve> RemoveAndAddPoints(List<Curve> lstA, List<Curve> lstB)
        {
            // This is computed before lstA is edited, so the last pass matches against curves from
            // the original A.
            List<Curve> listCurveInside = GetListCurveInsideLoopofCurve(lstA,lstB);
            // Only the start point of each curve is tested, and the inside test rejects points on
            // the boundary.
            List<XYZ> PointsCurvesInsideListA = GetPointsCurveListInsideOtherCurveList(lstA, lstB);
            List<XYZ> PointsCurvesInsideListB = GetPointsCurveListInsideOtherCurveList(lstB, lstA);

            // A curve is removed if either of its ends matches an inside point under XYZCompare
            // with argument 2. The i-- keeps the curve that has just shifted into slot i from
            // being skipped.
            for (int i=0;i<=lstA.Count-1;i++) 
            {
                for (int j = 0; j<=PointsCurvesInsideListA.Count-1;j++)
                {
                    if (mFunction.XYZCompare(PointsCurvesInsideListA[j],lstA[i].GetEndPoint(0),2)||
                        mFunction.XYZCompare(PointsCurvesInsideListA[j],lstA[i].GetEndPoint(1),2))
                    {
                        lstA.RemoveAt(i);
                        i--;
                        break;
                    }
                }
            }
            // There is no break here, so a B curve whose two ends both match inside points is
            // added twice. The Distinct call at the end drops such repeats.
            for (int i=0;i<=lstB.Count-1;i++)
            {
                for (int j = 0; j<=PointsCurvesInsideListB.Count-1;j++)
                {
                    if (mFunction.XYZCompare(PointsCurvesInsideListB[j],lstB[i].GetEndPoint(0),2)||
                        mFunction.XYZCompare(PointsCurvesInsideListB[j],lstB[i].GetEndPoint(1),2))

                        lstA.Add(lstB[i]);
                }
            }
            // The loop walks backwards so that RemoveAt does not shift curves that are still
            // waiting to be checked. Each curve goes through mGeometricG.NiC before it is compared
            // with IsEqual.
            for (int i = lstA.Count - 1; i >= 0 ; i--)
            {
                for (int k = 0; k <= listCurveInside.Count - 1; k++)
                {
                    if (mGeometricG.NiC(lstA[i]).IsEqual(listCurveInside[k]))
                    {
                        lstA.RemoveAt(i);
                        break;
                    }
                }
            }
            return clCurveLoop.GetCountur(lstA.Distinct(new CurveComparerRentaVex()).ToList()).ToList();
        }

        public List<Curve> GetListCurveInsideLoopofCurve(List<Curve> lstA, List<Curve> lstB)
        {
            List<Curve> crvs = new List<Curve>();
            for (int i=0;i<=lstA.Count-1;i++) 
            {
                if (IsLineInContur(lstA[i],lstB))
                    crvs.Add(lstA[i]);
            }
            return crvs;
        }

        /// <summary>
        /// A curve counts as inside when each of its ends is either within 0.001 of some curve of
        /// lstB or inside the loop by the multi-ray test. The distance check comes first because
        /// isPointInsideCurveList returns false for boundary points, so without it a curve with
        /// both ends on the loop would be rejected. Only the endpoints are tested, not the middle
        /// of the curve.
        /// </summary>
        public bool IsLineInContur(Curve crv, List<Curve> lstB)
        {
            double eps = 0.001;
            bool Start = false; 
            bool End = false;
            for (int j=0; j<=lstB.Count-1;j++)
            {
                if (lstB[j].Distance(crv.GetEndPoint(0)) < eps) Start = true;
                if (lstB[j].Distance(crv.GetEndPoint(1)) < eps) End = true;
            }
            if (Start && End) return true;
            else
            {
                if (Start && isPointInsideCurveList(crv.GetEndPoint(1), lstB)) return true;
                else
                {
                    if (End && isPointInsideCurveList(crv.GetEndPoint(0), lstB)) return true;
                    else
                    {
                        if (isPointInsideCurveList(crv.GetEndPoint(0), lstB) && isPointInsideCurveList(crv.GetEndPoint(1), lstB))
                            return true;
                        else
                        {
                            return false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the start point of each Sublst curve that lies strictly inside MainLst, using
        /// one leftward ray per point. Example: with a MainLst square spanning X 0 to 10 and Sublst
        /// X values no lower, MinyX becomes −1, so a start point (2,3,0) is tested with the ray to
        /// (−1,3,0).
        /// </summary>
        public List <XYZ> GetPointsCurveListInsideOtherCurveList(List<Curve> Sublst, List<Curve> MainLst)
        {
            List<XYZ> lsrResultPoints = new List<XYZ>();
            // The ray's far end lies one unit left of the lowest X of either list; the ray runs
            // from p along X with Y and Z held.
            double MinyX = MainLst.Min(f => Math.Min(f.GetEndPoint(0).X, f.GetEndPoint(1).X)) - 1;
            // This is the lowest X over Sublst's endpoints. Taking the smaller of the two bounds
            // keeps every tested start point at least one unit right of the ray's end, so
            // CreateBound never receives a zero-length line.
            double MinyY = Sublst.Min(f => Math.Min(f.GetEndPoint(0).X, f.GetEndPoint(1).X)) - 1;
            MinyX = Math.Min(MinyX, MinyY);
            foreach (Curve ff in Sublst)
            {
                XYZ p = ff.GetEndPoint(0);
                if (isPointInsideCurveList(p, MainLst, MinyX))
                    lsrResultPoints.Add(p);
            }
            return lsrResultPoints;
        }
        /// <summary>
        /// Applies the even-odd rule along one ray toward MinyX, and returns false at once when p
        /// is within 0.001 of any curve. Example: for p (5,5,0) in the square 0..10, the ray
        /// crosses only the X=0 edge, giving one crossing, an odd count, so the result is true.
        /// </summary>
        public bool isPointInsideCurveList (XYZ p,List<Curve>MainLst,double MinyX)
        {
            // Создаем лист результатов

            int NumberOfIntersections = 0;
            double Eps = 0.001;
            Line LineX;
            LineX = Line.CreateBound(p, new XYZ(MinyX, p.Y, p.Z));
            List<XYZ> lstXYZ = new List<XYZ>();
            foreach (Curve ff in MainLst)
            {
                if (ff.Distance(p) < Eps) return false;
                List<XYZ> lst = new List<XYZ>();
                // VersionNumber is parsed again for every curve. Values below 2027 use
                // GetCurvesPointsOld, and all others use GetCurvesPointsNew.
                int version = Convert.ToInt32(doc.Application.VersionNumber);
                if (version < 2027)
                    lst = GeomUtils.GetCurvesPointsOld(LineX, ff);
                else
                {
                    lst = GeomUtils.GetCurvesPointsNew(LineX, ff);
                }
                if (lst.Any())
                    for (int k = 0; k <= lst.Count - 1; k++)
                    {
                        lstXYZ.Add(lst[k]);

                    }
            }
            // XYZComparer merges equal crossing points, so a ray passing through a vertex shared
            // by two adjacent curves counts once.
            NumberOfIntersections = lstXYZ.Distinct(new XYZComparer()).ToList().Count;

            if (NumberOfIntersections % 2 == 1)
                return true;
            else
                return false;

        }
        /// <summary>
        /// Runs the same even-odd test over several axis-aligned rays that reach past the loop's
        /// extent, and returns true as soon as one ray gives an odd count. The extent comes from
        /// the start points of MainLst, which cover every vertex when the curves form a closed
        /// chain.
        /// </summary>
        public bool isPointInsideCurveList(XYZ p, List<Curve> MainLst)
        {
            // Создаем лист результатов

            int NumberOfIntersections = 0;
            double Eps = 0.001;
            Line LineX;
            List<Line> lstLines = new List<Line>();
            double MinyX;
            double MinyY;
            double MaxyX;
            double MaxyY;
            MinyX = MainLst.Min(f => f.GetEndPoint(0).X);
            MinyY = MainLst.Min(f => f.GetEndPoint(0).Y);
            MaxyX = MainLst.Max(f => f.GetEndPoint(0).X);
            MaxyY = MainLst.Max(f => f.GetEndPoint(0).Y);
            // The leftward ray ends at least one unit left of both p and the lowest start X. For
            // example, p.X 5 with lowest X 0 ends at −1, and p.X −3 ends at −4.
            Line LineX1 = Line.CreateBound(p, new XYZ(Math.Min(MinyX - 1, p.X - 1), p.Y, p.Z));
            Line LineY1 = Line.CreateBound(p, new XYZ(Math.Max(MaxyX + 1, p.X + 1), p.Y, p.Z));
            Line LineX2 = Line.CreateBound(p, new XYZ(p.X, Math.Max(MaxyY + 1, p.Y + 1), p.Z));
            Line LineY2 = Line.CreateBound(p, new XYZ(p.X, Math.Min(MinyY - 1, p.Y + 1), p.Z));
            lstLines.Add(LineX1);
            lstLines.Add(LineY1);
            lstLines.Add(LineX2);
            lstLines.Add(LineY2);
            for (int i = 0; i < lstLines.Count - 1; i++)
            {
                LineX = lstLines[i];
                List<XYZ> lstXYZ = new List<XYZ>();
                foreach (Curve ff in MainLst)
                {
                    if (ff.Distance(p) < Eps) return false;
                    List<XYZ> lst = new List<XYZ>();
                    int version = Convert.ToInt32(doc.Application.VersionNumber);
                    if (version < 2027)
                        lst = GeomUtils.GetCurvesPointsOld(LineX, ff);
                    else
                    {
                        lst = GeomUtils.GetCurvesPointsNew(LineX, ff);
                    }
                    if (lst.Any())
                        for (int k = 0; k <= lst.Count - 1; k++)
                        {
                            lstXYZ.Add(lst[k]);

                        }
                }
                NumberOfIntersections = lstXYZ.Distinct(new XYZComparer()).ToList().Count;

                if (NumberOfIntersections % 2 == 1)
                    return true;
            }
            return false;

        }
        
        /// <summary>
        /// For each pair of curves, only the first crossing point is used, and mRecurs.ParseCurve
        /// cuts both curves there. When ParseCurve returns fewer than two curves, that curve is
        /// left unchanged. Each second piece is inserted right after its source, and both loops
        /// re-read Count, so later iterations test the new pieces too.
        /// </summary>
        public void SplitTwoCurveLists(ref List<Curve> lstA, ref List<Curve> lstB)
        {
            for (int i = 0, j =0 ;i<= lstA.Count - 1; i++)
            {
                j = 0;
                for (; j<=lstB.Count - 1 ;j++)
                {
                    List<XYZ> lstXYZ = new List<XYZ>();
                    int version = Convert.ToInt32(doc.Application.VersionNumber);
                    if (version < 2027)
                        lstXYZ = GeomUtils.GetCurvesPointsOld(lstA[i], lstB[j]);
                    else
                    {
                        lstXYZ = GeomUtils.GetCurvesPointsNew(lstA[i], lstB[j]);
                    }
                    if (lstXYZ.Any())
                    {
                        List<Curve> lst1 = mRecurs.ParseCurve(lstA[i], lstXYZ[0]);
                        if (lst1.Count > 1)
                        {
                            lstA[i] = (lst1[0]);
                            lstA.Insert(i + 1, lst1[1]);
                        }
                        List<Curve> lst2 = mRecurs.ParseCurve(lstB[j], lstXYZ[0]);
                        if (lst2.Count > 1)
                        {
                            lstB[j] = (lst2[0]);
                            lstB.Insert(j + 1, lst2[1]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges neighbouring ForwardEarth curves whose end points lie within 0.1 into one line
        /// running from the first curve's start to the second curve's end. It then folds a first
        /// segment of length 0.15 or less into its successor. Example: (0,0,0)→(5,0,0) and
        /// (3,0,0)→(5.05,0,0) end 0.05 apart, so they become (0,0,0)→(5.05,0,0). Merged results are
        /// always straight lines.
        /// </summary>
        public void DistinctForwardEarth()
        {
            if (ForwardEarth.Count==1)
                return;
            for (int i = 0; i <= ForwardEarth.Count - 2; i++)
            {
                // Проверяем - повторяются ли у соседей индексы - первый и второй
                try
                {
                    // Any exception in this step is swallowed, and that pair is left unmerged.
                    if (ForwardEarth[i].GetEndPoint(1).DistanceTo(ForwardEarth[i+1].GetEndPoint(1)) <= 0.1)
                    {
                        ForwardEarth[i] = Line.CreateBound(ForwardEarth[i].GetEndPoint(0), ForwardEarth[i + 1].GetEndPoint(1));
                        ForwardEarth.RemoveAt(i + 1); 
                        // Together with the loop's i++, this keeps the same index, so the merged
                        // line is compared with its new neighbour.
                        i--;
                    }
                } catch (Exception) { } 
            }
            // At least two curves are needed because index 1 is read.
            if (ForwardEarth.Count > 1)
                if (ForwardEarth[0].Length<=0.15)
            {
                ForwardEarth[0] = Line.CreateBound(ForwardEarth[0].GetEndPoint(0), ForwardEarth[1].GetEndPoint(1)); // Тк может так получиться, что крсть будет по стыку контура.но это не важно.))
                ForwardEarth.RemoveAt(1);
            } 
        }
        /// <summary>
        /// Reads the face that CR.CorrectReference points to on its element, and the cast throws if
        /// the geometry is not a Face. When GetRegions returns regions, one clBIGFaceSplitter per
        /// region is added to PaintFrames, each with that region's edge loops. Otherwise a single
        /// splitter for the whole face is added, but only if the face is painted for WW.Id, so an
        /// unsplit, unpainted face adds nothing.
        /// </summary>
        public void InitFaceSplitter()
        {
            GeometryObject geoObject = doc.GetElement(CR.CorrectReference).GetGeometryObjectFromReference(CR.CorrectReference);
            Face face = (Face)geoObject;
            IList<Face> lstf = face.GetRegions();
            if (lstf.Count > 0)
            {
                // Это из 2024 - выбор на группе стен а не на одной
                // Создаем лист Курвлупов из курвлупов грани : каждая грань это же совокупность нескольких фейсов
                for (int i = 0; i <= lstf.Count - 1; i++)
                {
                    clBIGFaceSplitter clSpl = new clBIGFaceSplitter(lstf[i], lstf[i].GetEdgesAsCurveLoops().ToList());
                    PaintFrames.Add(clSpl);
                }
            }
            else
            {
                // Проверяем - есть ли окраска у поверхности - это первый метод
                if (doc.IsPainted(WW.Id, face))
                {
                    // Создаем лист Курвлупов из курвлупов грани : каждая грань это же совокупность нескольких фейсов
                    for (int i = 0; i <= face.GetEdgesAsCurveLoops().Count - 1; i++)
                    {
                        // The splitter covers the whole face with all its edge loops, so it is
                        // added once.
                        clBIGFaceSplitter clSpl = new clBIGFaceSplitter(face, face.GetEdgesAsCurveLoops().ToList());
                        PaintFrames.Add(clSpl);
                        break;
                    }

                }
            }
        }
    }

}
