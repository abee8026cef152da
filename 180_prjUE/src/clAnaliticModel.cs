/*
 * Builds an analytic model of a chain of walls in a Revit document and draws ground profiles as
 * pinned detail curves in a section view. The constructor flattens each wall's reference curve to
 * Z=0. It fixes wall direction and order, then computes each wall's geometry from its predecessor.
 * GlobalJoinEarth closes gaps between the Earth curves and extends the chain's ends to the walls'
 * base frames through PathToWallEdge. DrawEarth renders three curve sets, each with its own line
 * style, through DrawEarthCurves, and Shift translates every wall's frames by a distance measured
 * along a curve chain. All methods share the document held in doc, and the element edits need a
 * transaction opened by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Autodesk.Revit.DB.Structure;
using System.Windows.Media.Media3D;
using FenriTro.Refactoring.LineStyle;

namespace prjUE
{
    public class clAnaliticModel
    {
        /// <summary>
        /// Walls in chain order. The constructor stores the caller's list object itself, so its
        /// in-place Reverse also reorders the caller's list.
        /// </summary>
        public List<clWall> lWall;
        Autodesk.Revit.DB.Document doc;
        UIApplication uiapp;
        /// <summary>
        /// Set to false in the constructor; DrawEarthCurves and DrawEarth read their own isXYChange
        /// parameter instead of this field.
        /// </summary>
        public bool isXYChange;

        /// <summary>
        /// Filled by GetVirgin with one clRailingV for each railing type name that has a matching
        /// family; it is appended to and never cleared.
        /// </summary>
        public List<clRailingV> Virgins;

        /// <summary>
        /// Ground curves in chain order. GlobalJoinEarth replaces this list only when joining and
        /// extending to the walls both succeed.
        /// </summary>
        public List<Curve> Earth;

        /// <summary>
        /// Translation built by Shift from the measured distance along X; each call to Shift
        /// replaces it.
        /// </summary>
        public Autodesk.Revit.DB.Transform transfMove;

        #region Методы
        /// <summary>
        /// Turns each input curve into straight segments, then groups consecutive segments into
        /// runs that stay connected. Each run becomes one non-periodic HermiteSpline detail curve
        /// in view ew. The ids of the styled, pinned curves go to earthCurves, which is recreated
        /// on every call, so empty input gives an empty list. GroupName is not read.
        /// </summary>
        public void DrawEarthCurves(List<Curve> Earth, View ew, GraphicsStyle newGraphicsStyle, bool isXYChange, string GroupName, ref List<ElementId> earthCurves)
        {

            earthCurves = new List<ElementId>();
            if (Earth.Count == 0)
                return;
            List<Curve> newEarth = new List<Curve>();
            foreach (Curve g in Earth)
            {
                // Point list for one curve: its start, the points mGeometricG.tessellatePoints
                // returns for tolerance 0.1, then its end.
                List<XYZ> Tes = new List<XYZ>();
                Tes.Add(g.GetEndPoint(0));
                Tes.AddRange(mGeometricG.tessellatePoints(g, 0.1));
                Tes.Add(g.GetEndPoint(1));
                // Joins neighbouring points into bound lines. For example, 5 points give segments
                // 0-1, 1-2, 2-3 and 3-4.
                for (int i = 0; i <= Tes.Count - 2; i++)
                    newEarth.Add(Line.CreateBound(Tes[i], Tes[i + 1]));
            }
            // Reassigns only the parameter, so the Earth field keeps the original curves.
            Earth = newEarth;
            List<List<XYZ>> lstP = new List<List<XYZ>>();
            List<XYZ> lPoint = new List<XYZ>();
            // Opens the first run. With isXYChange the stored points come from CurveXYChange,
            // while the break tests below still compare the unchanged segment ends.
            if (isXYChange)
                lPoint.Add(mFunction.CurveXYChange(Earth[0]).GetEndPoint(0));
            else
            {
                lPoint.Add(Earth[0].GetEndPoint(0));
            }
            // A run closes when a segment's end fails XYZCompare (argument 10) with the next
            // segment's start. The end point is added, the run is saved, and a new run opens at
            // the next start. For segments A-B, B-C and D-E, the run [A,B,C] closes at i=1 and
            // [D,E] is added after the loop.
            for (int i = 0; i <= Earth.Count - 1; i++)
            {
                if (isXYChange)
                {
                    if (i != Earth.Count - 1 && !mFunction.XYZCompare(Earth[i].GetEndPoint(1), Earth[i + 1].GetEndPoint(0), 10))
                    {
                        lPoint.Add(mFunction.CurveXYChange(Earth[i]).GetEndPoint(1));

                        List<XYZ> lp = new List<XYZ>();
                        lp.AddRange(lPoint);
                        lstP.Add(lp);

                        lPoint = new List<XYZ>();
                        lPoint.Add(mFunction.CurveXYChange(Earth[i + 1]).GetEndPoint(0));
                    }
                    else
                    {
                        lPoint.Add(mFunction.CurveXYChange(Earth[i]).GetEndPoint(1));

                    }
                }
                else
                {
                    if (i != Earth.Count - 1 && !mFunction.XYZCompare(Earth[i].GetEndPoint(1), Earth[i + 1].GetEndPoint(0), 10))
                    {
                        lPoint.Add(Earth[i].GetEndPoint(1));

                        List<XYZ> lp = new List<XYZ>();
                        lp.AddRange(lPoint);
                        lstP.Add(lp);

                        lPoint = new List<XYZ>();
                        lPoint.Add(Earth[i + 1].GetEndPoint(0));
                    }
                    else
                    {
                        lPoint.Add(Earth[i].GetEndPoint(1));
                    }
                }
            }
            // The last run is closed here, because the loop saves a run only at a break.
            lstP.Add(lPoint);
            // An exception in any run ends the whole loop. Ids gathered so far stay in earthCurves
            // and the exception is not rethrown.
            try
            {
                foreach (List<XYZ> XYZPs in lstP)
                {
                    if (XYZPs.Count >= 2)
                    {
                        HermiteSpline mHermiteSpline = HermiteSpline.Create(XYZPs, false);
                        DetailCurve oDetailCurve = (DetailCurve)doc.Create.NewDetailCurve(ew, mHermiteSpline);
                        // When NewDetailCurve gives null, the curve element with the highest id
                        // owned by the view is taken as the one just made. The continue skips the
                        // collector search below whenever GetLastId finds any curve, even if that
                        // curve is left unstyled.
                        if (oDetailCurve == null)
                        {
                            ElementId eid = GetLastId(ew);
                            if (eid != null)
                            {
                                CurveElement uu = (CurveElement)doc.GetElement(eid);
                                // Curves already using the front-line style are neither restyled
                                // nor reported. DrawEarth creates that style for the forward set,
                                // so the backward and existing sets cannot take over a front
                                // curve.
                                if (uu.LineStyle.Name != MultiLangController.GetStringValueByVariableName("textBehindFrontLineName"))
                                {
                                    uu.LineStyle = newGraphicsStyle;
                                    uu.Pinned = true;
                                    earthCurves.Add(uu.Id);
                                }
                                continue;
                            }
                        }
                        if (oDetailCurve != null)
                        {
                            oDetailCurve.LineStyle = newGraphicsStyle;
                            oDetailCurve.Pinned = true;
                            earthCurves.Add(oDetailCurve.Id);
                        }
                        else
                        {
                            // Last resort: scans every curve element owned by the view. It
                            // restyles, pins and reports each Hermite spline whose geometry
                            // compareTwoGeometry matches the new spline, with the same front-style
                            // exclusion.
                            ElementOwnerViewFilter elementOwnerFilter_backCurveElements = new ElementOwnerViewFilter(ew.Id);
                            FilteredElementCollector collector_backCurveElements = new FilteredElementCollector(doc);
                            List<Element> lBackCur = new List<Element>();
                            lBackCur = collector_backCurveElements.WherePasses(elementOwnerFilter_backCurveElements).OfClass(typeof(CurveElement)).ToElements().ToList();
                            foreach (CurveElement ce in lBackCur)
                            {
                                if (!mGeometricG.NiC(ce.GeometryCurve).isHermiteSpline())
                                    continue;
                                if (mGeometricG.compareTwoGeometry(ce.GeometryCurve, mHermiteSpline, isXYChange))
                                    if (ce.LineStyle.Name != MultiLangController.GetStringValueByVariableName("textBehindFrontLineName"))
                                    {
                                        ce.LineStyle = newGraphicsStyle;
                                        ce.Pinned = true;
                                        earthCurves.Add(ce.Id);
                                    }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                var aa = ex;
                aa.ToString();
            }
        }
        /// <summary>
        /// Returns the id of the curve element owned by the view with the largest numeric id, or
        /// null when the view owns none. For ids 501, 1200 and 987 it returns 1200.
        /// </summary>
        private ElementId GetLastId(View ew)
        {
            ElementOwnerViewFilter elementOwnerFilter_backCurveElements = new ElementOwnerViewFilter(ew.Id);
            FilteredElementCollector collector_backCurveElements = new FilteredElementCollector(doc);

            IList<ElementId> backCurveElements = new List<ElementId>();


            backCurveElements = collector_backCurveElements.WherePasses(elementOwnerFilter_backCurveElements).OfClass(typeof(CurveElement)).ToElementIds().ToList();
            if (backCurveElements.Count == 0)
                return null;

            // Orders by the number parsed from the id's string form, not by string comparison, so
            // 1200 ranks above 987.
            var Ordered = backCurveElements.Select(x => new { Elemento = x, splitsingLine = long.Parse(x.ToString()) }).ToList().OrderByDescending(x => x.splitsingLine).ToList().First().Elemento;

            return Ordered;
        }

        /// <summary>
        /// Отрисовка подошвы
        /// </summary>
        /// <param name="ew">Текущий вид</param>
        /// <param name="isXYChange">Перемещенный вид</param>
        /// <param name="bExceptionSet">true=Устанавливаем, false=Проверяем</param>
        public void DrawEarth(ViewSection ew, bool isXYChange, bool bExceptionSet, List<Curve> ForwardEarth, List<Curve> BackwardEarth, List<Curve> ExistingEarth,
            ref List<ElementId> frontCurves, ref List<ElementId> backCurves, ref List<ElementId> existingCurves)
        {
            // Forward earth
            Autodesk.Revit.DB.Color ColorForwardEarth = new Autodesk.Revit.DB.Color(Convert.ToByte(255), Convert.ToByte(0), Convert.ToByte(0));
            // Forward ground uses a red solid style looked up or created by LineStyleService. Its
            // name is the one DrawEarthCurves checks in its fallbacks.
            GraphicsStyle newFrontGraphicsStyle = LineStyleService.FindOrCreateLineStyle(doc, ColorForwardEarth, MultiLangController.GetStringValueByVariableName("textBehindFrontLineName"), "Solid");

            // Backward earth
            Autodesk.Revit.DB.Color ColorBackwardEarth = new Autodesk.Revit.DB.Color(Convert.ToByte(0), Convert.ToByte(0), Convert.ToByte(0));
            // Backward ground uses black with a dash pattern, and existing ground (below) uses
            // green with a dash-dot pattern; both pattern names come from MultiLangController.
            GraphicsStyle newBackGraphicsStyle = LineStyleService.FindOrCreateLineStyle(doc, ColorBackwardEarth, MultiLangController.GetStringValueByVariableName("textBehindBackLineName"), MultiLangController.GetStringValueByVariableName("textBehindDashPatternName"));

            // Existing earth
            Autodesk.Revit.DB.Color ColorExistingEarth = new Autodesk.Revit.DB.Color(Convert.ToByte(0), Convert.ToByte(255), Convert.ToByte(0));
            GraphicsStyle newExistingGraphicsStyle = LineStyleService.FindOrCreateLineStyle(doc, ColorExistingEarth, MultiLangController.GetStringValueByVariableName("textBehindExistingLineName"), MultiLangController.GetStringValueByVariableName("textBehindDashDotPatternName"));

            // Each call recreates its own ref list, so every output list holds only the ids from
            // this call.
            DrawEarthCurves(ForwardEarth, ew, newFrontGraphicsStyle, isXYChange, "ForwardEarth", ref frontCurves);
            DrawEarthCurves(BackwardEarth, ew, newBackGraphicsStyle, isXYChange, "BackwardEarth", ref backCurves);
            DrawEarthCurves(ExistingEarth, ew, newExistingGraphicsStyle, isXYChange, "ExistingEarth", ref existingCurves);
        }

        /// <summary>
        /// Объединить отдельные кривые земли
        /// </summary>
        public bool GlobalJoinEarth()
        {
            // Works on a copy so Earth stays unchanged when any gap is too large or the ends
            // cannot reach a wall.
            List<Curve> LoCrvCopy = new List<Curve>();
            LoCrvCopy.AddRange(Earth);

            int i = 0;
            double Tolerance = mFunction.AllowableGap;
            double iMin = 0.1;
            // The bound is Count - 1 and is read on every pass, so the pair formed by the last two
            // curves is also checked. An inserted bridge shifts the next curve to i+2, and the
            // extra i++ steps past the bridge.
            for (; i < LoCrvCopy.Count - 1; i++)
            {
                // Gap between the end of curve i and the start of curve i+1.
                double distance = LoCrvCopy[i].GetEndPoint(1).DistanceTo(LoCrvCopy[i + 1].GetEndPoint(0));
                // A gap from 0.1 up to AllowableGap gets a bridging line. A gap under 0.1 replaces
                // curve i by a straight line from its start to the next curve's start, e.g.
                // (0,0,0)-(1,0,0) followed by a start at (1.05,0,0) becomes (0,0,0)-(1.05,0,0).
                // Any other gap fails the whole join.
                if (distance < Tolerance && distance >= iMin)
                {
                    Line myLine = Line.CreateBound(LoCrvCopy[i].GetEndPoint(1), LoCrvCopy[i + 1].GetEndPoint(0));
                    LoCrvCopy.Insert(i + 1, myLine);
                    i++;
                    continue;
                }
                else if (distance < iMin)
                    LoCrvCopy[i] = Line.CreateBound(LoCrvCopy[i].GetEndPoint(0), LoCrvCopy[i + 1].GetEndPoint(0));
                else
                {
                    return false;
                }
            }
            //Вытянуть до стены
            if (!PathToWallEdge(ref LoCrvCopy))
                return false;
            // Commits the joined and extended chain only after both steps succeeded.
            Earth = LoCrvCopy;
            return true;
        }

        /// <summary>
        /// Сделать отрезки земли до граней
        /// </summary>
        /// <param name="EarthCopy"></param>
        /// <returns></returns>
        public bool PathToWallEdge(ref List<Curve> EarthCopy)
        {
            // Holds the end extension, which is appended only after the start has also been
            // handled.
            Line l1 = null;
            double Tolerance = mFunction.AllowableGap;
            bool isOk = true;

            // Targets for the extension: the BaseFrame curves of every wall, after any translation
            // Shift has applied to them.
            List<Curve> lZ0 = new List<Curve>();
            for (int i = 0; i <= lWall.Count - 1; i++)
                lZ0.AddRange(lWall[i].BaseFrame);
            //Конец
            Curve cLastCurve = EarthCopy[EarthCopy.Count - 1];
            bool isIntersectionEnd = false;
            for (int j = 0; j <= lZ0.Count - 1; j++)
                if (mFunction.IsIntersection(doc, cLastCurve, lZ0[j]))
                {
                    isIntersectionEnd = true;
                    break;
                }
            if (!isIntersectionEnd)
            {
                // Probes from the last curve's end along its chord direction. The first probe is 1
                // unit long and each later probe is 200 times longer than the one before (1, 200,
                // 40000). The loop stops at the first probe that meets a frame curve, or at the
                // first probe that misses and is at least AllowableGap long. A probe is accepted
                // only when it meets a frame and is shorter than AllowableGap.
                XYZ dir = (cLastCurve.GetEndPoint(1) - cLastCurve.GetEndPoint(0)).Normalize();
                bool isFoundEnd = false;
                while (!isFoundEnd)
                {
                    Line lLine = Line.CreateBound(cLastCurve.GetEndPoint(1), cLastCurve.GetEndPoint(1) + dir);
                    for (int j = 0; j <= lZ0.Count - 1; j++)
                        if (mFunction.IsIntersection(doc, lLine, lZ0[j]))
                        {
                            if (lLine.Length < Tolerance)
                            {
                                isOk = true;
                                // The whole probe is kept, from the curve end to end+dir, not
                                // trimmed at the intersection point.
                                l1 = lLine;
                                isFoundEnd = true;
                                break;
                            }
                            else
                            {
                                isOk = false;
                                isFoundEnd = true;
                                break;
                            }
                        }
                    if (!isFoundEnd && lLine.Length >= Tolerance)
                    {
                        isOk = false;
                        isFoundEnd = true;
                    }
                    dir = dir * 200;
                }
            }
            //Начало
            if (!isOk) return isOk;
            Curve cFirstCurve = EarthCopy[0];
            bool isIntersectionStart = false;
            for (int j = 0; j <= lZ0.Count - 1; j++)
                if (mFunction.IsIntersection(doc, cFirstCurve, lZ0[j]))
                {
                    isIntersectionStart = true;
                    break;
                }
            if (!isIntersectionStart)
            {
                // Same probing as for the end, run backwards from the first curve's start. The
                // accepted line is inserted at index 0 at once.
                XYZ dir = (cFirstCurve.GetEndPoint(0) - cFirstCurve.GetEndPoint(1)).Normalize();
                bool isFoundStart = false;
                while (!isFoundStart)
                {
                    Line lLine = Line.CreateBound(cFirstCurve.GetEndPoint(0), cFirstCurve.GetEndPoint(0) + dir);
                    for (int j = 0; j <= lZ0.Count - 1; j++)
                        if (mFunction.IsIntersection(doc, lLine, lZ0[j]))
                        {
                            if (lLine.Length < Tolerance)
                            {
                                isOk = true;
                                EarthCopy.Insert(0, lLine);
                                isFoundStart = true;
                                break;
                            }
                            else
                            {
                                isOk = false;
                                isFoundStart = true;
                                break;
                            }
                        }
                    if (!isFoundStart && lLine.Length >= Tolerance)
                    {
                        isOk = false;
                        isFoundStart = true;
                    }
                    dir = dir * 200;
                }
            }

            //add lines
            if (isOk && l1 != null) EarthCopy.Add(l1);

            return isOk;
        }

        /// <summary>
        /// Order matters: CrvZ0 must exist before IsFiniteDirectionRight reads it, and the wall
        /// order must be final before GeometryCalculate links each wall to its predecessor.
        /// </summary>
        public clAnaliticModel(Autodesk.Revit.DB.Document doc1, UIApplication uiapp1, List<clWall> lWall1)
        {
            lWall = new List<clWall>();
            isXYChange = false;
            Virgins = new List<clRailingV>();
            Earth = new List<Curve>();
            doc = doc1;
            uiapp = uiapp1;
            lWall = lWall1;
            clWall wall0 = null;
            for (int i = 0; i <= lWall.Count - 1; i++)
            {
                if (i != 0)
                    wall0 = lWall[lWall.Count - 1];
                // Flattened copy of each wall's reference curve at Z=0, used by the direction
                // check and by other wall geometry.
                lWall[i].CrvZ0 = mFunction.CurveUp(lWall[i].CR.CorrectCurveReference, 0.0, "clAnaliticModel.New"); //Z=0 
            }

            //Типа проверка 
            for (int i = 0; i <= lWall.Count - 1; i++)
                if (!lWall[i].isTorc)
                    if (!lWall[i].IsRighhtXDirectionNone())
                        lWall[i].CRVLSReversed();
            //Типа проверка 2
            if (!IsFiniteDirectionRight())
                lWall.Reverse();

            // The first wall gets null as its predecessor, and every later wall gets the one
            // before it in the final order.
            wall0 = null;
            for (int i = 0; i <= lWall.Count - 1; i++)
            {
                if (i != 0)
                    wall0 = lWall[i - 1];
                lWall[i].GeometryCalculate(wall0, false);
            }
            

        }

        /// <summary>
        /// Runs each wall's railing setup and advances the progress bar once per wall. Value is not
        /// reset to Minimum first, and WPF clamps any value above Maximum.
        /// </summary>
        public void RailingInitialization(ref ProgressBar prbRailing, bool DrawRailingWithBigOffset, ref List<clWarningRailingTransfer> ParTransf, View3D V3D)
        {
            prbRailing.Minimum = 0;
            prbRailing.Maximum = lWall.Count;
            for (int i = 0; i <= lWall.Count - 1; i++)
            {
                prbRailing.Value = prbRailing.Value + 1;
                // Pumps pending window messages so the bar repaints during this synchronous loop.
                System.Windows.Forms.Application.DoEvents();
                lWall[i].RailingInitialization(DrawRailingWithBigOffset, ref ParTransf, V3D);
            }
            // Forces the bar to full even if it started above zero or a wall step was skipped.
            prbRailing.Value = prbRailing.Maximum;
            System.Windows.Forms.Application.DoEvents();
            prbRailing.UpdateLayout();
        }

        /// <summary>
        /// Инициализация сеток
        /// </summary>
        public void GridInitialization()
        {
            // For every grid in the document, each wall whose Z=0 reference curve the grid crosses
            // gets a clGrid holding the grid id and the crossing points. Each call appends again,
            // so calling it twice adds every grid twice.
            FilteredElementCollector collector = new FilteredElementCollector(doc);

            collector.OfClass(typeof(Autodesk.Revit.DB.Grid));
            foreach (Autodesk.Revit.DB.Grid g in collector.ToList())
            {
                clGrid mGr = new clGrid();
                foreach (clWall w in lWall)
                {
                    List<XYZ> lXYZ = new List<XYZ>();
                    // Intersects the grid line with a freshly flattened copy of the wall's
                    // reference curve; the stored CrvZ0 is not used here.
                    List<XYZ> ll = mFunction.GetIntersection(doc, g.Curve, mFunction.CurveUp(w.CR.CorrectCurveReference, 0.0, "GridInitialization"));
                    if (ll.Any())
                        for (int i = 0; i <= ll.Count - 1; i++)
                            lXYZ.Add(ll[i]);
                    if (lXYZ.Count > 0)
                    {
                        mGr = new clGrid();
                        mGr.Id = g.Id;
                        mGr.lstPoint = lXYZ;
                        w.lGrid.Add(mGr);
                    }
                }
            }
            var wallsWithGrids = lWall.ToList();
        }


        /// <summary>
        /// Проверить направление последовательности стен.
        /// </summary>
        public bool IsFiniteDirectionRight()
        {
            // Compares the first wall with the first non-isTorc wall after it. If the first wall's
            // end is farther from the second's start than the first's start is from the second's
            // end, the order is taken as reversed. For w0 (0,0)-(10,0) and w1 (10,0)-(10,5), 0 >
            // 11.18 is false, so it returns true. Swapping the two walls gives 11.18 > 0, so it
            // returns false.
            int MaxCount = 3;
            // Zero or one wall, or no non-isTorc wall after the first, counts as correct order.
            if (lWall.Count <= 1)
                return true;

            clWall w0 = lWall[0];
            clWall w1 = null;
            for (int i = 1; i <= lWall.Count - 1; i++)
                if (!lWall[i].isTorc)
                {
                    w1 = lWall[i];
                    break;
                }
            if (w1 == null)
            {
                return true;
            }
            XYZ PointStart = w0.CrvZ0.GetEndPoint(0);
            XYZ PointEnd = w0.CrvZ0.GetEndPoint(1);
            XYZ pointStart1 = w1.CrvZ0.GetEndPoint(0);
            XYZ pointEnd1 = w1.CrvZ0.GetEndPoint(1);

            if (PointEnd.DistanceTo(pointStart1) > PointStart.DistanceTo(pointEnd1))
                if (lWall[0].isOverlap)
                {
                    Line ln = Line.CreateUnbound(PointEnd, new XYZ(0, 0, 1));
                    if (!mFunction.IsIntersection(doc, ln, w1.CrvZ0))
                        return false;
                }
                else
                    return false;
            return true;
        }

        /// <summary>
        /// Получить все витрины
        /// </summary>
        /// <param name="lstViewName"></param>
        /// <returns></returns>
        public object GetVirgin(List<string> lstViewName)
        {
            // Выбираем все элементы типоразмеров
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            // One clRailingV is built per railing type name. It is kept only when a family in
            // category "Detail Items" has exactly that name.
            List<string> lstTypeNames = collector.OfClass(typeof(RailingType)).Select(f => f.Name).ToList();

            foreach (string strName in lstTypeNames)
            {
                clRailingV vv = new clRailingV();
                vv.Name = strName;
                //семейства по типоразмеру получаем
                ElementClassFilter wallFamilyFilter = new ElementClassFilter(typeof(Family));
                FilteredElementCollector wallFamilyCollector = new FilteredElementCollector(doc);
                wallFamilyCollector.WherePasses(wallFamilyFilter);
                List<Family> Fams = wallFamilyCollector.ToList<Element>().Cast<Family>().ToList().Where(f => f.FamilyCategory != null && f.FamilyCategory.Name == "Detail Items").Where(f => f.Name== vv.Name).ToList();
                if ( Fams == null || Fams.Count == 0)
                {
                    continue;
                }
                
                // у семейства открываем витрины
                Document document = doc.EditFamily(Fams[0]);
                FamilyManager familyManager = document.FamilyManager;
                FamilyTypeSet types = familyManager.Types;
                foreach (FamilyType familyType in types)
                {
                    clTVirg tv = new clTVirg();
                    tv.TypeName = familyType.Name;
                    //переключаем статус витрины
                    if (lstViewName.Contains(tv.TypeName)) tv.isVirgin = false;
                    else
                    {
                        tv.isVirgin = true;
                    }
                    vv.TypeVirg.Add(tv);

                }
                Virgins.Add(vv);
            }

            object objectClass = null;


            return objectClass;
        }

        public int counterr = 0;
        /// <summary>
        /// Increments the public counterr and returns the new value boxed, so the first call
        /// returns 1.
        /// </summary>
        public object counter()
        {
            counterr++;
            return counterr;
        }

        /// <summary>
        /// Смещение криввой
        /// </summary>
        /// <param name="LoCrv"></param>
        /// <param name="eps"></param>
        public void Shift(List<Curve> LoCrv, double eps)
        {
            double dEpsMy = 0.01;
            // Starting point: the start of the first wall's reference curve moved to Z=0. It is
            // updated inside the loop and carried to later curves.
            XYZ pt = mFunction.Z0(mGeometricG.NiC(lWall[0].CR.CorrectCurveReference).StartPoint());

            double dist = 0;
            XYZ MoveVector;

            for (int i = 0; i <= LoCrv.Count - 1; i++)//перебираем все кривые пола
            {
                var iC = mGeometricG.NiC(LoCrv[i]).iCurveUp(0.0, "");
                // A curve farther than 0.001 from pt is counted whole and skipped when
                // CheckDistance accepts the chain for pt.
                if (iC.Distance(pt) > 0.001)//проверка с акуратностью 0.001 - на пересечение с кривой пола
                    if (mGeometricG.CheckDistance(LoCrv, pt))
                    {
                        dist = dist + iC.Length();
                        continue;
                    }

                // pt is replaced by the point GetPlaneSectionPoint finds on this curve from the
                // walls.
                pt = mGeometricG.GetPlaneSectionPoint(pt, lWall, iC);//Сжатие плоскости на искомую кривую 
                
                // If pt lies on this curve within eps, the distance up to pt is added and
                // measuring stops. Otherwise the whole curve length is added. For lengths 3 and 4
                // with pt at 1.5 along the second curve, dist is 3 + 1.5 = 4.5.
                if (iC.IsBelong(pt, eps, false))//«Если искомая кривая принадлежит кривой LoCrv[i]» - с точностью eps
                {
                    // A point within 0.01 of the curve's start stops measuring without adding the
                    // short piece.
                    if (iC.StartPoint().DistanceTo(pt) < dEpsMy)
                    {
                        break;//"Если длина отрезка</2 см" - момент вычисления длины окончен, т.к. из-за конвертаций длина стремится к нулю.
                    }
                    //Сложение начального отрезка с отрезком длиной до искомой кривой 
                    try
                    {
                        // If the partial curve cannot be built, the exception is swallowed and
                        // dist keeps only the lengths of the earlier curves.
                        iCurve curICC = new iCurve(iC.StartPoint(), pt, iC, 0.001);
                        dist = dist + curICC.Length();
                    }
                    catch (Exception ex)
                    { var aa = ex; }
                    break;
                }
                else
                {
                    //Если искомая кривая не принадлежит кривой LoCrv[i]
                    dist = dist + iC.Length();
                }

            }
            // The whole distance becomes a pure X shift; when no curve contains pt, it is the sum
            // of all curve lengths.
            MoveVector = new XYZ(dist, 0.0, 0.0 );//Вектор перемещения узла



            transfMove = new Autodesk.Revit.DB.Transform(Autodesk.Revit.DB.Transform.CreateTranslation(MoveVector));

            for (int i = 0; i <= lWall.Count - 1; i++)
            {
                // BaseFrame is passed by ref, so the wall's list is updated or replaced.
                mGeometricG.TransformListOfCurve(ref lWall[i].BaseFrame, transfMove);
                for (int j = 0; j <= lWall[i].OpeningFrames.Count - 1; j++)
                {
                    // Each opening loop is transformed through a local and written back, so the
                    // wall's list receives any replaced list.
                    List<List<Curve>> lVal = lWall[i].OpeningFrames;
                    List<Curve> XXX = lVal[j];
                    mGeometricG.TransformListOfCurve(ref XXX, transfMove);
                    lVal[j] = XXX;
                }

                for (int k = 0; k <= lWall[i].PaintFrames.Count - 1; k++)
                {
                    for (int u = 0; u <= lWall[i].PaintFrames[k].FaceCurveloops.Count - 1; u++)
                        lWall[i].PaintFrames[k].FaceCurveloops[u].Transform(transfMove);
                }

                // Built from pStartX each time, so repeated calls do not add up here the way they
                // do on the frames.
                lWall[i].pStartXRailing = lWall[i].pStartX + MoveVector.X;


            }
        }

        #endregion
    }
}
