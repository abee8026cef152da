using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

using Autodesk.Revit.Attributes;
using System.Diagnostics;
using System.Data;

using Microsoft.Win32;
using FenriTro.Refactoring;
using Autodesk.Revit.ApplicationServices;
using static iCurve;
using Cls_Axis;
using MatInform;


using System.Diagnostics.Eventing.Reader;
using Microsoft.VisualBasic;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace prjUE
{
    /// <summary>
    ///  Ид внутренней стены больше на 7 чем внешней
    ///  Обновление мира 2  после 3 
    ///  И имеет различные функции , при этом реализована возможность изменить материал  верхней 
    ///  последней грани любой произвольно заданной стены , определим  логику работу программы .
    /// 
    /// Сначала необходимо создать коллекцию типа ref.Reference для того , чтобы получать список элементов типа Reference таким образом , можно выбрать
    /// любые стены с перекрытиями   , пригодные для
    /// того чтобы красить нижнюю грань последнего элемента
    /// С помощью многомерного массива необходимо сгруппировать выбранные элементы  следующим образом -  
    /// 1 - добавлением в массив элементов , которые касаются(Секущиеся стены)
    /// 2 - добавлением в массив элементов  , одна из сторон которых касается одной из сторон элемента стены  разные стороны 
    /// двух стен образуют угол , а углы при групировании верхнего уровня ( в массив верхнего уровня) добавлены быть не могут .
    /// какие то иные элементы , которые выделены неверно , т. е если один элемент стены 
    /// заходит на другой элемент на какое то расстояние , то таких элементов быть не должно в выбранных элементах, 
    /// а также  просто угла(точки) 
    /// должно быть выделено как минимум 2 элемента
    /// </summary>
    public partial class prjUEMain : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// 
        /// Делает объединение  и тех , что попадают в зону захватки и если они не накладываются а просто
        /// пересекаются отсекает лишнюю часть
        /// </summary>
        internal static List<Autodesk.Revit.DB.Curve> getSumOfWallLocationCurves(List<clAnaliticModel> LoAM)
        {
            var lstRes = new List<Autodesk.Revit.DB.Curve>();

            // Tolerance is 45% of the widest wall across all groups, so two axis curves closer
            // than roughly half a wall thickness count as coincident. Max throws on an empty LoAM
            // or when no group holds a wall.
            double eps = LoAM.SelectMany(lo => lo.lWall.Select(w => w.WallWidth)).Max() * 0.45;
            // Получим все стены на определённом расстоянии друг от друга на расстояние получим в зависимости от того , где расположены стены (Mast)

            // теперь сложим все кривые , которые попали в захватку . Примечание  КУ УГЛУ не попали . Сложим все эти кривые  - на основании ни
            //  и дальше будем работать
            lstRes = LoAM.SelectMany(lo => lo.lWall.Where(x => x.CR.CorrectWLC != null).Select(w => mGeometricG.NiC(w.CR.CorrectWLC).iCurveUp(0, "").C)).ToList();

            // Merge pass: each curve is joined with any later curve whose end it touches. After a
            // join, i is reset to -1 and the for-increment makes it 0, so the pass restarts from
            // the first curve.
            for (int i = 0; i < (lstRes.Count - 1); i++)
            {
                int ii = (i + 1);
                // The type check is made only once per i, against the immediate neighbour. If they
                // differ, every later curve is skipped for this i, not just the neighbour.
                if (mGeometricG.IsDifferentTypeCurve(lstRes[i], lstRes[ii])) continue;

                while (ii <= (lstRes.Count - 1))
                {
                    Autodesk.Revit.DB.Curve c1 = lstRes[i];
                    Autodesk.Revit.DB.Curve c2 = lstRes[ii];
                    var i1 = mGeometricG.NiC(c1); var i2 = mGeometricG.NiC(c2);

                    // Joining is tried in both directions, because JoinTouchedEndCurve is called
                    // on one curve with the other as argument and may only match one orientation.
                    var sjEnd = i1.JoinTouchedEndCurve(i2, 2);
                    if (sjEnd == null)
                    {
                        sjEnd = i2.JoinTouchedEndCurve(i1, 2);
                    }

                    if (sjEnd != null)
                    {
                        lstRes[i] = sjEnd.C;
                        // The removed curve sits after i, so lstRes[i] keeps holding the merged
                        // result while the list shrinks.
                        lstRes.RemoveAt(ii);
                        i = -1;
                        break;
                    }

                    ii = (ii + 1);
                }

            }

            // Duplicates are dropped before the containment check, so that two equal curves are
            // not each found to lie inside the other.
            lstRes = lstRes.Distinct(new CurveComparerRentaVex()).ToList<Autodesk.Revit.DB.Curve>();
            RemoveCurveInAnotherCurveInList(ref lstRes, eps);

            // With a single curve there is nothing to order. An empty list would fail further on,
            // in GetStartCurve's result indexing and in lstRes[0].
            if (lstRes.Count == 1) return lstRes;




            List<Curve> onlyResult = new();


            // 2 * eps / 0.45 gives twice the widest wall width. For example, a widest wall of 0.5
            // gives eps 0.225 and a start tolerance of 1.0.
            int start_place = GetStartCurve(lstRes, 2 * eps / 0.45);

            onlyResult.Add(lstRes[start_place]);
            lstRes.RemoveAt(start_place);

            // Every curve after the start one is taken shortest first. Ties go to whichever
            // equal-length curve comes first in the list, and the last remaining curve is added
            // after the loop.
            while (lstRes.Count != 1)
            {
                var minLen = lstRes.Min(curve => curve.Length);
                List<Curve> curves_with_minLen = lstRes.Where(curve => curve.Length == minLen).ToList();

                onlyResult.Add(curves_with_minLen[0]);
                lstRes.Remove(curves_with_minLen[0]);
            }
            onlyResult.Add(lstRes[0]);

            return onlyResult;
        }

        /// <summary>
        /// GetSumWallWitchWarnings 
        /// </summary>
        internal static List<Autodesk.Revit.DB.Curve> getSumCurves(List<clAnaliticModel> LoAM, List<Autodesk.Revit.DB.Curve> lstTeeWarningCurve)
        {
            List<Curve> lstRes = new List<Autodesk.Revit.DB.Curve>();

            // Same tolerance rule as getSumOfWallLocationCurves: 45% of the widest wall width.
            double eps = LoAM.SelectMany(lo => lo.lWall.Select(w => w.WallWidth)).Max() * 0.45;
            // Получим все стены на определённом расстоянии друг от друга на расстояние получим в зависимости от того , где расположены стены (Mast)

            // теперь сложим все кривые , которые попали в захватку . Примечание  КУ УГЛУ не попали . Сложим все эти кривые  - на основании ни
            //  и дальше будем работать
            lstRes = LoAM.SelectMany(lo => lo.lWall.Select(w => mGeometricG.NiC(w.CR.CorrectCurveReference).iCurveUp(0, "").C)).ToList();
            // Tee-warning curves are added before merging, so they can join or be absorbed like
            // the wall axes.
            lstRes.AddRange(lstTeeWarningCurve);
            for (int i = 0; i < lstRes.Count - 1; i++)
            {
                int ii = i + 1;
                if (mGeometricG.IsDifferentTypeCurve(lstRes[i], lstRes[ii])) continue;

                while (ii < lstRes.Count)
                {
                    Autodesk.Revit.DB.Curve c1 = lstRes[i];
                    Autodesk.Revit.DB.Curve c2 = lstRes[ii];
                    var i1 = mGeometricG.NiC(c1); var i2 = mGeometricG.NiC(c2);

                    var sjEnd = i1.JoinTouchedEndCurve(i2, 2);
                    if (sjEnd == null)
                    {
                        sjEnd = i2.JoinTouchedEndCurve(i1, 2);
                    }

                    if (sjEnd != null)
                    {
                        lstRes[i] = sjEnd.C;
                        lstRes.RemoveAt(ii);
                        // Same reset as in getSumOfWallLocationCurves: i becomes 0 on the next
                        // pass.
                        i = -1;
                        break;
                    }

                    ii = ii + 1;
                }

            }

            lstRes = lstRes.Distinct<Autodesk.Revit.DB.Curve>(new CurveComparerRentaVex()).ToList<Autodesk.Revit.DB.Curve>();
            // Curves lying inside a longer curve within eps are removed, so that only the outer
            // curve of an overlap stays.
            RemoveCurveInAnotherCurveInList(ref lstRes, eps);

            if (lstRes.Count == 1) return lstRes;

            List<Curve> onlyResult = new();

            // The start tolerance is twice the widest wall width, as in
            // getSumOfWallLocationCurves.
            int start_place = GetStartCurve(lstRes, 2 * eps / 0.45);

            onlyResult.Add(lstRes[start_place]);
            lstRes.RemoveAt(start_place);

            // Shortest-first ordering, the same as in getSumOfWallLocationCurves.
            while (lstRes.Count != 1)
            {
                var minLen = lstRes.Min(curve => curve.Length);
                List<Curve> curves_with_minLen = lstRes.Where(curve => curve.Length == minLen).ToList();

                onlyResult.Add(curves_with_minLen[0]);
                lstRes.Remove(curves_with_minLen[0]);
            }
            onlyResult.Add(lstRes[0]);

            return onlyResult;

        }

        /// <summary>
        /// Returns the first curve whose start point lies on no other curve within eps, meaning an
        /// open end of the chain. If every start touches some curve, as in a closed loop, it
        /// returns 0.
        /// </summary>
        internal static int GetStartCurve(List<Curve> lstRes, double eps)
        {
            for (int i = 0; i <= lstRes.Count - 1; i = i + 1)
            {
                int count = 0;
                var i1 = mGeometricG.NiC(lstRes[i]);
                for (int j = 0; j <= lstRes.Count - 1; j = j + 1)
                {
                    if (i == j) continue;
                    var i2 = mGeometricG.NiC(lstRes[j]);
                    if (i2.IsBelong(i1.StartPoint(), eps))
                    {
                        count++;
                        // One touching curve is enough to rule this start out, so the inner scan
                        // stops early.
                        break;
                    }

                }
                if (count == 0) return i;
            }
            return 0;
        }


        /// <summary>
        /// Внутренний метод для Ревита , возможно старый 
        /// </summary>
        internal static object RemoveCurveInAnotherCurveInList(ref List<Autodesk.Revit.DB.Curve> lst, double eps)
        {

            // Removes each curve that lies within another curve within eps. The first matching
            // curve of each pair is kept.
            for (int i = 0, j = 0; i < (lst.Count - 1); i++)
            {
                j = (i + 1);

                while (j <= (lst.Count - 1))
                {
                    var i1 = mGeometricG.NiC(lst[i]); var i2 = mGeometricG.NiC(lst[j]);
                    // j is not advanced after a removal, because the next curve has moved into
                    // slot j.
                    if (i1.IsCurveInAnotherCurve(i2, eps)) lst.RemoveAt(j);
                    else
                    {
                        if (i2.IsCurveInAnotherCurve(i1, eps))
                        {
                            // Removing lst[i] shifts the curves that are still unchecked. The loop
                            // therefore restarts, with j=1 here, and i becomes 1 after the
                            // for-increment.
                            lst.RemoveAt((i));
                            i = 0;
                            j = 1;
                        }
                        else
                        {
                            j = (j + 1);
                        }

                    }

                }
            }
            return null;
        }



        internal static void RollbackTransaction(Autodesk.Revit.DB.Transaction TransTemp, TransactionGroup GroupTrans)
        {
            // The temporary transaction is rolled back only if it is still open, since a committed
            // or rolled-back transaction cannot be rolled back again.
            if ((TransTemp.GetStatus() == TransactionStatus.Started)) // For temporary topography file
            {
                TransTemp.RollBack();
            }

            // Rolling back the group discards every transaction committed inside it.
            GroupTrans.RollBack();
            // FunctionResult is a shared static field, so this marks the whole command as
            // cancelled.
            FunctionResult = Result.Cancelled;
        }


        internal static object DeleteUnBoundingBoxElement(Autodesk.Revit.DB.Document doc, ref List<Autodesk.Revit.DB.ElementId> visibleElementId, Autodesk.Revit.DB.View V3D)
        {
            // The list is walked backwards so that RemoveAt does not shift entries that are still
            // to be checked.
            for (int i = (visibleElementId.Count - 1); i >= 0; i += -1)
            {
                try
                {
                    var el = doc.GetElement(visibleElementId[i]);
                    // Elements with no bounding box in the given 3D view are removed from the
                    // list. Any exception from one element is logged and the scan moves on.
                    if (el.get_BoundingBox(V3D) is null) visibleElementId.RemoveAt(i);
                }
                catch (Exception ex)
                {
                    Debug.Print(ex.ToString());
                }
            }
            return null;
        }

        private void DeleteLinkTopo(Autodesk.Revit.DB.Document doc)
        {
            for (int i = 0; i <= (TempElements.Count - 1); i++)
            {
                // Each temporary element is deleted in its own transaction.
                var TransTemp = new Autodesk.Revit.DB.Transaction(doc, "Del Temp topo");
                TransTemp.Start();
                doc.Delete(TempElements[i]);
                TransTemp.Commit();
            }
        }

        private static bool OverlayElementBBandlocrvBB(BoundingBoxXYZ BB, List<XYZ> lstPoints)
        {
            UESettings.ExtremumCoords BBcoords = new();
            BBcoords.MinX = BB.Min.X;
            BBcoords.MaxX = BB.Max.X;
            BBcoords.MinY = BB.Min.Y;
            BBcoords.MaxY = BB.Max.Y;
            for (int i = 0; i <= (lstPoints.Count - 1); i++)
            {
                // Only the X and Y extents are filled in, so the box test is done in plan. The
                // method returns true as soon as any point falls inside the box.
                if (mTopo.InBox(lstPoints[i], BBcoords))
                {
                    return true;
                }
            }

            return false;
        }

        internal static void InitLOAM(Autodesk.Revit.DB.Document doc, UIApplication uiApp, UIDocument uidoc, double Epsilon, ref bool needMessageWallNotPaint, ref clAnaliticModel AM,
         ref List<clAnaliticModel> LoAM, ref List<Autodesk.Revit.DB.Curve> lstTeeWarningCurve, Transaction globTrans,
          ICollection<ElementId> allWallIds,  
          List<clWallAnaliticModel> WAMpTemp, List<Autodesk.Revit.DB.Wall> AllWall, List<List<clSection>> LoLTemp, ref List<clOldFace> oldFace, Reference R, Material newMaterial)
        {


            // When painting is requested, all walls are shown first.
            if (oldFace != null) uidoc.ShowElements(allWallIds);

            Autodesk.Revit.DB.ElementId IDW = doc.GetElement(R).Id;
            Autodesk.Revit.DB.Wall wl = (Autodesk.Revit.DB.Wall)doc.GetElement(IDW);


            // P1 is the index of the group that holds the picked wall. That group's model comes
            // from the GetAM call just below, and the loop reuses it instead of building it again.
            int P1 = GetLOLId(IDW, LoLTemp, WAMpTemp);
            clWlallReference clWlallReference = new(doc, wl, R);
            List<Autodesk.Revit.DB.Wall> lstWall = new();
            lstWall.AddRange(AllWall);
            LParaWR fff = new(doc, clWlallReference, lstWall);

            GetAM(doc, uiApp, ref AM, R, IDW, P1, LoLTemp, WAMpTemp, Epsilon, ref needMessageWallNotPaint, ref lstTeeWarningCurve);
            {
                ElementId DelWallID = IDW;
                Reference DelReference = R;
                clAnaliticModel nAM = null;
                for (int i = 0; i <= (LoLTemp.Count - 1); i++)
                {
                    var TransTemp = new Autodesk.Revit.DB.Transaction(doc, "PaintReferences");
                    TransTemp.Start();
                    try
                    {
                        // For the picked wall's group, the model built above is added as it is.
                        if ((i == P1))
                        {
                            // для обрабатываемого 
                            LoAM.Add(AM);

                            if (oldFace != null)
                            {
                                PaintAM(doc, AM, ref oldFace, newMaterial);
                                doc.Regenerate();
                            }

                            // This commit, followed by continue, skips the commit at the end of
                            // the loop, so the transaction is committed once only.
                            TransTemp.Commit();
                            System.Windows.Forms.Application.DoEvents();
                            continue;
                        } // по значению P1 (потому , что нам надо исключить для первой обрабатываемой стены процедуру GetAM (06.08.2012)
                        // for firts - selected object
                        int id = LoLTemp[i][0].id;
                        // Each other group is represented by the wall of its first section, and
                        // that wall's Reference is looked up through fff.
                        DelWallID = WAMpTemp[id].WallId;
                        Reference RR = fff.GetRefByWall((Autodesk.Revit.DB.Wall)doc.GetElement(DelWallID));
                        GetAM(doc, uiApp, ref nAM, RR, DelWallID, i, LoLTemp, WAMpTemp, Epsilon, ref needMessageWallNotPaint, ref lstTeeWarningCurve);
                        LoAM.Add(nAM);
                        if ((oldFace != null))
                        {
                            PaintAM(doc, nAM, ref oldFace, newMaterial);
                            doc.Regenerate();
                        }
                    }
                    catch (Exception ex)
                    {
                        // When a group fails, its model is not added, and the transaction is still
                        // committed below.
                        Debug.Print(ex.ToString() + " " + ex.ToString());
                    }

                    // DoEvents keeps the Windows Forms message loop running between groups during
                    // the long loop.
                    TransTemp.Commit();
                    System.Windows.Forms.Application.DoEvents();
                }
            }
        }

        internal static List<Autodesk.Revit.DB.ElementId> DistinctVerticalWall(Autodesk.Revit.DB.Document doc, List<Autodesk.Revit.DB.ElementId> Podsch)
        {

        //DistWall

            bool removed = true;
            // Every removal changes the indices, so the scan restarts from the beginning until a
            // full pass removes nothing.
            while (removed)
            {
                removed = false;
                for (int i = 0; i <= (Podsch.Count - 1); i++)
                {
                    // Only elements whose exact runtime type is Wall are compared. Everything else
                    // stays in the list.
                    if ((doc.GetElement(Podsch[i]).GetType() != typeof(Autodesk.Revit.DB.Wall)))
                    {
                        continue;
                    }
                    Autodesk.Revit.DB.Wall w1 = (Autodesk.Revit.DB.Wall)doc.GetElement(Podsch[i]);
                    iCurve ip = new(w1);
                    for (int j = 0; j <= (Podsch.Count - 1); j++)
                    {
                        if (i == j) continue;
                        if ((doc.GetElement(Podsch[j]).GetType() != typeof(Autodesk.Revit.DB.Wall)))
                        {
                            continue;
                        }
                        Autodesk.Revit.DB.Wall w2 = (Autodesk.Revit.DB.Wall)doc.GetElement(Podsch[j]);
                        iCurve ip2 = new(w2);
                        // The tolerance is 45% of the wider of the two walls.
                        var eps = 0.45 * System.Math.Max(w1.Width, w2.Width);

                        // When one wall's axis lies inside the other's, the contained one is
                        // dropped, and the containing wall survives.
                        if (ip.IsCurveInAnotherCurve(ip2, eps))
                        {
                            Podsch.RemoveAt(j);
                            removed = true;
                            break;
                        }

                        if (ip2.IsCurveInAnotherCurve(ip, eps))
                        {
                            Podsch.RemoveAt(i);
                            removed = true;
                            break;
                        }
                    }
                    if (removed) break;
                }
            }

            return Podsch;
        }

        internal static void CreateTorcWallBetweenAM(Autodesk.Revit.DB.Document doc, UIApplication uiapp, ref List<clAnaliticModel> LoAM)
        {


            for (int i = 0; i <= LoAM.Count - 1; i++)
            {
                // The last wall of group i is the one tested for end-to-end contact with the walls
                // of the other groups.
                var p0W1 = LoAM[i].lWall[LoAM[i].lWall.Count - 1].WLC;

                var p0 = p0W1.GetEndPoint(0);
                var p1 = p0W1.GetEndPoint(1);
                for (int j = 0; j <= LoAM.Count - 1; j++)
                {
                    if (i == j) continue;


                    for (int t1 = 0; t1 <= LoAM[j].lWall.Count - 1; t1++)
                    {
                        // exclude Torc
                        if (LoAM[j].lWall[t1].isTorc) continue;

                        var width = System.Math.Max(LoAM[i].lWall[LoAM[i].lWall.Count - 1].WallWidth, LoAM[j].lWall[t1].WallWidth) * 0.45;
                        // A non-short-circuit | is used, so both IsBelong calls always run.
                        // Contact at either end of the last wall counts.
                        if (mGeometricG.NiC(LoAM[j].lWall[t1].WLC).IsBelong(p1, width) |
                            mGeometricG.NiC(LoAM[j].lWall[t1].WLC).IsBelong(p0, width))

                            if (!mGeometricG.isCurveInCurve(mGeometricG.NiC(p0W1), mGeometricG.NiC(LoAM[j].lWall[t1].WLC), width))
                            {
                                var a = new List<clWall>();

                                a.Add(LoAM[i].lWall[LoAM[i].lWall.Count - 1]);
                                a.Add(LoAM[j].lWall[t1]);

                                // The pair is skipped when the gap between the last wall's end and
                                // the other wall's start is longer than the other wall itself.
                                if (mGeometricG.NiC(a[0].CR.CorrectCurveReference).EndPoint().DistanceTo(mGeometricG.NiC(a[1].CR.CorrectCurveReference).StartPoint()) > mGeometricG.NiC(a[1].CR.CorrectCurveReference).Length()) { continue; }

                                if (mGeometricG.IsTorchTouch(a[0].CR.CorrectCurveReference, a[1].CR.CorrectCurveReference))
                                {
                                    var newClw = new clWall(doc, uiapp, a[0], a[1]);
                                    // A connecting wall that raises a warning is not added.
                                    if (newClw.isWarning) continue;
                                    newClw.CrvZ0 = mFunction.CurveUp(newClw.CR.CorrectCurveReference, 0, "GetLOLWampReferences");


                                    LoAM[i].lWall.Add(newClw);
                                    // Geometry is recalculated only for the group's second wall
                                    // against its first, whatever the index of the newly added
                                    // wall.
                                    LoAM[i].lWall[1].GeometryCalculate(LoAM[i].lWall[0]);
                                }

                            }
                    }
                }
            }

        }
    }
}
