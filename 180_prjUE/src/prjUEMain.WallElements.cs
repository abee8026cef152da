/*
 * Helper members of the command class that process walls in a Revit model. They find a wall's side
 * face overlapping a given horizontal curve, filter elements by plan overlap and height against a
 * set of walls, and collect ramp model lines. They also restore paint on recorded wall faces, read
 * the selection highlight color and build an analytic model of walls. Element filtering runs
 * through GetElementsInBox, which checks vertical overlap with FloorZInWalls and then probes the
 * element's surface along each wall line and its two offsets via IsLoWallInElement and
 * IsWallInElement. The highlight color is taken from the API options first, with a fallback that
 * parses the per-user Revit.ini file.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using static FenriTro.Refactoring.UESettings;
using FenriTro.Refactoring.SmallFunction;
using FenriTro.Refactoring.LineStyle;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using static Autodesk.Revit.DB.Reference;

#pragma warning disable CS0026, CS0183, CS0219, CS0414, CS0618, CS0657, CS1701, CS1702, CS8775, CS8981, BC41999

namespace prjUE
{
    public partial class prjUEMain : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// Gives the end points (parameter 1) of the last curve in the previous wall's forward and
        /// backward earth lists, so a caller working on wall i can continue from where wall i-1
        /// stopped; either output is null when i is 0 or when that list is empty.
        /// </summary>
        internal static void GetPreviousWallPoint(clAnaliticModel AM, int i, ref Autodesk.Revit.DB.XYZ forwardP, ref Autodesk.Revit.DB.XYZ backwardP)
        {
            // Both outputs are cleared first, so the early return for the first wall leaves them
            // null instead of keeping the caller's previous values.
            forwardP = null;
            backwardP = null;
            if (i == 0)
                return; 
            if (AM.lWall[i - 1].ForwardEarth.Count > 0)
                forwardP = AM.lWall[i - 1].ForwardEarth[AM.lWall[i - 1].ForwardEarth.Count - 1].GetEndPoint(1);
            else
            {
                forwardP = null;
            }
            if (AM.lWall[i - 1].BackwardEarth.Count > 0)
                backwardP = AM.lWall[i - 1].BackwardEarth[AM.lWall[i - 1].BackwardEarth.Count - 1].GetEndPoint(1);
            else
            {
                backwardP = null;
            }
        }

        /// <summary>
        /// Enables the command only when the active graphical view's runtime type is exactly
        /// View3D; the equality test rejects subclasses, and a null document or view gives a null
        /// type and so false.
        /// </summary>
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            bool isInitiatable;
            try
            {
                UIDocument uidoc = applicationData.ActiveUIDocument;
                View curView = uidoc?.ActiveGraphicalView;
                
                // Проверяем, является ли вид 3D-видом
                isInitiatable = curView?.GetType() == typeof(View3D);
            }
            catch (Exception e)
            {
                // Any exception while reading the active view disables the command instead of
                // propagating to the host.
                isInitiatable = false;
            }
            return isInitiatable;
        }

        /// <summary>
        /// Finds the side face of wall w whose horizontal trace overlaps cHor, draws that trace in
        /// a blue line style, and wraps it in a clWall built from the face info.
        /// </summary>
        public clWall TorcFace(Document doc, UIApplication uiapp, Curve cHor, Wall w)
        {
            List<Face> faces = new List<Face>();
            List<Autodesk.Revit.DB.Reference> ldirectWallSides = new List<Autodesk.Revit.DB.Reference>();
            // Exterior and interior side faces are both gathered, so the face matching cHor can
            // lie on either side of the wall.
            ldirectWallSides.AddRange(HostObjectUtils.GetSideFaces(w, ShellLayerType.Exterior));
            ldirectWallSides.AddRange(HostObjectUtils.GetSideFaces(w, ShellLayerType.Interior));
            List<Autodesk.Revit.DB.Face> lDirectFace = new List<Autodesk.Revit.DB.Face>();
            foreach (var r in ldirectWallSides)
            {
                // Each reference is resolved back to its geometry object; the result is added to
                // the list even when the cast to Face yields null.
                var q = doc.GetElement(r).GetGeometryObjectFromReference(r) as Face;
                lDirectFace.Add(q);
            }
            faces = mFaces.getFaces(w, lDirectFace);
            List<ClFaceInfo> llFace = mFaces.GetFaceInfoLst(doc, w, faces);
            List<ClFaceInfo> RLlFace = new List<ClFaceInfo>();
            foreach (var item in llFace)
            {
                // The two flags record whether cHor and the face trace share both end points in
                // the same order or in reversed order, compared in XY with the given tolerances;
                // both are passed on to the overlap test.
                bool consirEndPonts = (mFunction.XYCompare(cHor.GetEndPoint(0), item.HorCurve.GetEndPoint(0), 10, false, 0.01) &&
                    mFunction.XYCompare(cHor.GetEndPoint(1), item.HorCurve.GetEndPoint(1), 10, false, 0.01));
                bool consirEndPontsReverse = (mFunction.XYCompare(cHor.GetEndPoint(0), item.HorCurve.GetEndPoint(1), 10, false, 0.01) &&
                    mFunction.XYCompare(cHor.GetEndPoint(1), item.HorCurve.GetEndPoint(0), 10, false, 0.01));

                bool isIntersect = false;
                // The overlap test has two variants, chosen by the host application's major
                // version number parsed from its version string.
                int versionNum = Convert.ToInt32(doc.Application.VersionNumber);
                if (versionNum < 2027)
                    isIntersect = GeomUtils.IsCurvesNotDisjoinedOld(cHor, item.HorCurve, consirEndPonts, consirEndPontsReverse);
                else
                    isIntersect = GeomUtils.IsCurvesNotDisjoinedNew(cHor, item.HorCurve, consirEndPonts, consirEndPontsReverse);
                // Inserting at index 0 keeps matches in reverse discovery order; the later OrderBy
                // is stable, so among traces of equal length the last matched face is picked.
                if (isIntersect)
                    RLlFace.Insert(0, item);
            }

            Color color = new Color(0, 0, 255);
            GraphicsStyle nnGS = LineStyleService.FindOrCreateLineStyle(doc, color, "BlueLine", "");

            faces = faces.OrderBy(t => t.GetHashCode()).ToList();

            // The shortest overlapping trace is chosen; when no face overlaps, First throws
            // InvalidOperationException and no clWall is returned.
            ClFaceInfo ccc = RLlFace.OrderBy(t => t.HorCurve.Length).First();

            // The style is assigned before drawing so the drawn curve appears in the blue style
            // found or created above.
            ccc.HorCurve.SetGraphicsStyleId(nnGS.Id);
            mFunction.DrawCurveInAnyPlan(doc, ccc.HorCurve, false, null);

            clWall w1 = new clWall(doc, uiapp, ccc);

            return w1;
        }

        /// <summary>
        /// Reports whether element ElId has surface under any wall line at height ZZ. Each wall
        /// line is tested as is, then offset by ValidationArea to either side about the vertical
        /// axis, e.g. 0.5 gives lines at 0, +0.5 and -0.5 from the wall line; the first hit returns
        /// true, and any exception ends the search with false.
        /// </summary>
        internal static bool IsLoWallInElement(Document doc, ElementId ElId, double ZZ, List<clWall> lWall, double ValidationArea, Autodesk.Revit.DB.View V3D)
        {
            try
            {
                int loopTo = lWall.Count - 1;
                for (int i1 = 0; i1 <= loopTo; i1 = checked(i1 + 1))
                {
                    // NiC wraps the wall's line afresh before each test, so the negative offset is
                    // taken from the original line rather than from the positively offset one.
                    iCurve WithBlock1 = mGeometricG.NiC(lWall[i1].WLC);

                    if (IsWallInElement(doc, ElId, ZZ, WithBlock1, V3D))
                        return true;

                    WithBlock1 = mGeometricG.NiC(lWall[i1].WLC).iCreateOffset(ValidationArea, new Autodesk.Revit.DB.XYZ(0.0, 0.0, 1.0));
                    if (IsWallInElement(doc, ElId, ZZ, WithBlock1, V3D))
                        return true;

                    WithBlock1 = mGeometricG.NiC(lWall[i1].WLC).iCreateOffset(-ValidationArea, new Autodesk.Revit.DB.XYZ(0.0, 0.0, 1.0));
                    if (IsWallInElement(doc, ElId, ZZ, WithBlock1, V3D))
                        return true;
                }
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Samples the curve with MagicTessellate, lifts each point to height ZZ and asks
        /// GetPointOnTopoSurface for a point on element ElId; the first non-null result means the
        /// curve passes over the element, and an empty sample list gives false.
        /// </summary>
        private static bool IsWallInElement(Document doc, ElementId ElId, double ZZ, iCurve iCrv, View v3d)
        {
            List<ElementId> lst = new List<ElementId>();

            // The one-item list limits the surface query to the element under test.
            lst.Add(ElId);

            List<XYZ> ltes = iCrv.MagicTessellate(0.82021);

            int max = ltes.Count - 1;
            for (int i = 0; i <= max; i = checked(i + 1))
            {
                XYZ c = GetPointOnTopoSurface.Run(mGeometricG.NewXYZ(ltes[i].X, ltes[i].Y, ZZ), -1, ZZ + 1.0, lst, v3d);

                if (!Information.IsNothing(c))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps element ids whose plan bounding box overlaps minMaxXY. Elements whose height range
        /// meets every wall are kept only if a wall line lies over their surface; the others are
        /// kept when a corner or edge point of their plan box falls inside the query rectangle.
        /// </summary>
        internal static List<ElementId> GetElementsInBox(Document doc, List<ElementId> lst, ExtremumCoords minMaxXY, List<clWall> lWall, double ValidationArea, View V3D)
        {
            var minMaxCoord = minMaxXY;
            List<ElementId> lResult = new List<ElementId>();
            int loopTo = lst.Count - 1;
            for (int i = 0; i <= loopTo; i = checked(i + 1))
            {
                var elem = doc.GetElement(lst[i]);
                bool isInZRange = true;

                var minMaxCoordInst = new ExtremumCoords();
                minMaxCoordInst.MaxX = elem.get_BoundingBox(V3D).Max.X;
                minMaxCoordInst.MaxY = elem.get_BoundingBox(V3D).Max.Y;
                minMaxCoordInst.MinX = elem.get_BoundingBox(V3D).Min.X;
                minMaxCoordInst.MinY = elem.get_BoundingBox(V3D).Min.Y;

                // Boxes are disjoint in X when one lies wholly beside the other, e.g. query X
                // 0..10 and element 12..15 gives 10 < 12, so the element is skipped before any
                // costlier test.
                if (minMaxCoord.MinX > minMaxCoordInst.MaxX || minMaxCoord.MaxX < minMaxCoordInst.MinX) continue;
                if (minMaxCoord.MinY > minMaxCoordInst.MaxY || minMaxCoord.MaxY < minMaxCoordInst.MinY) continue;

                double mmaxX = minMaxCoord.MaxX;
                double mmaxY = minMaxCoord.MaxY;
                double mminX = minMaxCoord.MinX;
                double mminY = minMaxCoord.MinY;

                // The query rectangle is grown by 0.1 on each side and flattened to Z 0, so points
                // on its border still count as inside.
                var  bl = new Autodesk.Revit.DB.XYZ(mminX - 0.1, mminY - 0.1, 0.0);
                var  br = new Autodesk.Revit.DB.XYZ(mmaxX + 0.1, mminY - 0.1, 0.0);
                var  tr = new Autodesk.Revit.DB.XYZ(mmaxX + 0.1, mmaxY + 0.1, 0.0);
                var  tl = new Autodesk.Revit.DB.XYZ(mminX - 0.1, mmaxY + 0.1, 0.0);

                var elPntsTempB = new List<XYZ> { bl, br, tr, tl };
                elPntsTempB.AddRange(mGeometricG.tessellatePoints(new iCurve(bl, br, null).C, 0.2));
                elPntsTempB.AddRange(mGeometricG.tessellatePoints(new iCurve(br, tr, null).C, 0.2));
                elPntsTempB.AddRange(mGeometricG.tessellatePoints(new iCurve(tr, tl, null).C, 0.2));
                elPntsTempB.AddRange(mGeometricG.tessellatePoints(new iCurve(tl, bl, null).C, 0.2));

                if (elPntsTempB.Where(p => mGeometricG.IsPointInRectangle(bl, br, tr, tl, new Autodesk.Revit.DB.XYZ(p.X, p.Y, 0)) ).Any()) isInZRange = true;

                double zZmax = elem.get_BoundingBox(V3D).Max.Z;
                double zZmin = elem.get_BoundingBox(V3D).Min.Z;
                // The non-short-circuit & evaluates both sides; an element whose height range
                // misses any wall goes to the plan-only test in the else branch.
                if (FloorZInWalls(lWall, zZmax, zZmin) & isInZRange)
                {
                    // The top of the element's box, zZmax, is the height from which the surface is
                    // probed.
                    if (IsLoWallInElement(doc, lst[i], zZmax, lWall, ValidationArea, V3D))
                    {
                        lResult.Add(lst[i]);
                    }
                }
                else
                {
                    // надо перепроверить по полному 3д боксу - в т.ч. нижняя сторона
                    var bBox = doc.GetElement(lst[i]).get_BoundingBox(V3D);
                    // The element's plan box corners are flattened to Z 0, so only X and Y matter
                    // in the rectangle test.
                    var bl3D = new Autodesk.Revit.DB.XYZ(bBox.Min.X, bBox.Min.Y, 0);
                    var br3D = new Autodesk.Revit.DB.XYZ(bBox.Max.X, bBox.Min.Y, 0);
                    var tr3D = new Autodesk.Revit.DB.XYZ(bBox.Max.X, bBox.Max.Y, 0);
                    var tl3D = new Autodesk.Revit.DB.XYZ(bBox.Min.X, bBox.Max.Y, 0);

                    var elPntsTemp = new List<XYZ> { bl3D, br3D, tr3D, tl3D };
                    // Edge points spaced by AllowableGap catch boxes that cross the rectangle even
                    // though none of their corners lies inside it.
                    elPntsTemp.AddRange(mGeometricG.tessellatePoints(new iCurve(bl3D, br3D, null).C, mFunction.AllowableGap));
                    elPntsTemp.AddRange(mGeometricG.tessellatePoints(new iCurve(br3D, tr3D, null).C, mFunction.AllowableGap));
                    elPntsTemp.AddRange(mGeometricG.tessellatePoints(new iCurve(tr3D, tl3D, null).C, mFunction.AllowableGap));
                    elPntsTemp.AddRange(mGeometricG.tessellatePoints(new iCurve(tl3D, bl3D, null).C, mFunction.AllowableGap));

                    // The element is kept when any corner or edge point of its plan box lies
                    // inside the grown query rectangle.
                    if (elPntsTemp.Where(p => mGeometricG.IsPointInRectangle(bl, br, tr, tl, new Autodesk.Revit.DB.XYZ(p.X, p.Y, 0))).Any())
                        lResult.Add(lst[i]);
                }
            }
            return lResult;
        }
        /// <summary>
        /// Returns true only when every wall that has an element has a bounding box, taken in its
        /// document's active view, overlapping the Z range zZmin..zZmax; walls without an element
        /// are skipped and an empty list gives true. Example: wall box Z 0..3 and element 4..5
        /// gives 3 &lt; 4, so false.
        /// </summary>
        private static bool FloorZInWalls(List<clWall> lWall, double zZmax, double zZmin)
        {
            foreach (var w in lWall)
            {
                if (w.WW == null) continue;
                var bb = w.WW.get_BoundingBox(w.WW.Document.ActiveView);
                if (bb.Min.Z > zZmax || bb.Max.Z < zZmin) return false;
            }
            return true;
        }

        /// <summary>
        /// Collects the curves of model lines that belong to each ramp among ids; elements of other
        /// categories are ignored.
        /// </summary>
        public List<Curve> GetRampsGeometry(List<ElementId> ids, Document doc)
        {
            List<Curve> modelCurves = new List<Curve>();
            int max = ids.Count - 1;
            for (int i = 0; i <= max; i = checked(i + 1))
            {
                var element = doc.GetElement(ids[i]);
                // The category is matched by the string form of its numeric id.
                if (element.Category.Id.ToString() == "-2000180") // Пандус
                {
                    var RampsIds = GetRampIds(doc, element);
                    // A null id collection from GetRampIds makes max1 equal -1, so the inner loop
                    // does not run.
                    int max1 = (RampsIds?.Count ?? 0) - 1;
                    for (int i1 = 0; i1 <= max1; i1 = checked(i1 + 1))
                    {
                        // Only elements whose runtime type is exactly ModelLine are wrapped, and
                        // their curve is taken through iCurve.
                        if (typeof(Autodesk.Revit.DB.ModelLine) == doc.GetElement(RampsIds.ElementAtOrDefault(i1)).GetType())
                        {
                            iCurve crv = new iCurve(doc.GetElement(RampsIds.ElementAtOrDefault(i1)));
                            modelCurves.Add(crv.C);
                        }
                    }
                }
            }
            return modelCurves;
        }
       
        /// <summary>
        /// Finds the elements that depend on elem by deleting it inside a sub-transaction:
        /// Document.Delete returns the ids of everything removed along with it, and the rollback
        /// restores the model. A sub-transaction can start only inside an open transaction, so the
        /// caller must have one running; if the deletion throws, the rollback still runs and null
        /// is returned.
        /// </summary>
        public ICollection<ElementId> GetRampIds(Document doc, Element elem)
        {
            SubTransaction st = new SubTransaction(doc);
            st.Start();
            ICollection<ElementId> retVal = null;
            try
            {
                retVal = doc.Delete(elem.Id);
                st.RollBack();

            }
            catch (Exception ex)
            {
                st.RollBack();
            }
            return retVal;
        }

        /// <summary>
        /// Restores paint on the recorded wall faces inside one transaction named RemoveOldFace and
        /// returns null.
        /// </summary>
        public object RemoveOldFace(Document doc, List<clOldFace> oldFace)
        {
            object RemoveOldFace = default;
            var transaction = new Autodesk.Revit.DB.Transaction(doc, "RemoveOldFace");
            transaction.Start();
            int loopTo = oldFace.Count - 1;

            // Records are processed from last to first.
            for (int i = loopTo; i >= 0; i = checked(i + -1))
            {
                var wall = doc.GetElement(oldFace[i].WallId);
                var options = new Autodesk.Revit.DB.Options();
                // Geometry is read with default options, and only Solid items are searched for
                // faces.
                var geomElement = wall.get_Geometry(options);
                IEnumerator<GeometryObject> enumerator = geomElement.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var solid = enumerator.Current as Autodesk.Revit.DB.Solid;
                    if (solid != null)
                    {
                        IEnumerator enumerator1 = null;
                        try
                        {
                            enumerator1 = solid.Faces.GetEnumerator();
                            while (enumerator1.MoveNext())
                            {
                                Autodesk.Revit.DB.Face face = (Autodesk.Revit.DB.Face)enumerator1.Current;
                                HermiteFace hermiteFace = null;
                                if (face.GetType() == typeof(HermiteFace))
                                    hermiteFace = (HermiteFace)face;
                                // A face matches a record when its origin lies within 1E-07 of the
                                // stored origin, or when it has no origin, is a HermiteFace and
                                // its control points equal the stored points.
                                var orgFace = clOldFace.GetOrigin(face);
                                if ((!Information.IsNothing(orgFace) && orgFace.DistanceTo(oldFace[i].Origin) < 1E-07) |
                                    (Information.IsNothing(orgFace) & !Information.IsNothing(hermiteFace) && oldFace[i].IsEqual((List<XYZ>)hermiteFace.Points)))
                                {
                                    // Faces split into regions get each stored sub-face repainted
                                    // with its stored material; a failure on one sub-face is
                                    // swallowed so the remaining ones are still painted.
                                    if (face.HasRegions)
                                    {
                                        int loopTo1 = oldFace[i].lofSF.Count - 1;
                                        int i1 = 0;
                                        while (i1 <= loopTo1)
                                        {
                                            try
                                            {
                                                if (!Information.IsNothing(oldFace[i].lofSF[i1].face))
                                                    doc.Paint(oldFace[i].WallId, oldFace[i].lofSF[i1].face, oldFace[i].lofSF[i1].Mat);
                                            }
                                            catch (Exception ex)
                                            {
                                            }
                                            checked { i1 += 1; }
                                        }
                                    }
                                    else
                                    {
                                        // For a whole face, paint is removed first, and the old
                                        // material is reapplied only when a valid id was stored
                                        // and the face was recorded as painted.
                                        doc.RemovePaint(oldFace[i].WallId, face);
                                        if (oldFace[i].oldMaterialId != ElementId.InvalidElementId)
                                        {
                                            if (oldFace[i].isPaint)
                                                doc.Paint(oldFace[i].WallId, face, oldFace[i].oldMaterialId);
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // The face enumerator is disposed in finally when it supports
                            // IDisposable, even if painting throws.
                            if (enumerator1 is IDisposable enumerator2)
                            {
                                enumerator2.Dispose();
                            }
                        }
                    }
                }
            }
            // The commit applies all paint changes together.
            transaction.Commit();

            return RemoveOldFace;
        }

        /// <summary>
        /// Returns the selection highlight color and sets isSemiTransparent, trying the API's color
        /// options first and reading the user's Revit.ini for RevitVersion if that throws.
        /// </summary>
        public Autodesk.Revit.DB.Color GetHiliteColor(string RevitVersion, ref bool isSemiTransparent)
        {
            Autodesk.Revit.DB.Color retInfo;
            try
            {
                retInfo = GetHiliteColorNew(RevitVersion, ref isSemiTransparent);
            }
            catch (Exception ex)
            {
                retInfo = GetHiliteColorOld(RevitVersion, ref isSemiTransparent);
            }

            return retInfo;
        }

        /// <summary>
        /// для версий, в которых доступен RevitAPIUI
        /// </summary>
        /// <param name="revitVersion"></param>
        /// <param name="isSemiTransparent"></param>
        /// <returns></returns>
        private Autodesk.Revit.DB.Color GetHiliteColorNew(string revitVersion, ref bool isSemiTransparent)
        {
            // ColorOptions is fetched once for each of the two values.
            isSemiTransparent = ColorOptions.GetColorOptions().SelectionSemitransparent;
            return ColorOptions.GetColorOptions().SelectionColor;
        }
        
        /// <summary>
        /// для версий, в которых не доступен RevitAPIUI
        /// </summary>
        private Autodesk.Revit.DB.Color GetHiliteColorOld(string revitVersion, ref bool isSemiTransparent)
        {
            System.Windows.Forms.Application.CommonAppDataPath.ToString();
            System.Windows.Forms.Application.StartupPath.ToString();
            System.Windows.Forms.Application.LocalUserAppDataPath.ToString();
            System.Windows.Forms.Application.UserAppDataRegistry.ToString();

            // The settings path is built from the current user's name and the version string, e.g.
            // version "2020" selects the folder ending in "Autodesk Revit 2020".
            string lgLine = string.Format(@"C:\Users\{0}\AppData\Roaming\Autodesk\Revit\Autodesk Revit {1}\Revit.ini", System.Environment.UserName, revitVersion);
            // This default is returned when the file is missing or no HiliteColor line is read.
            int defInt = 0x00FF6B2D;

            if (File.Exists(lgLine))
            {
                using (StreamReader lSr = new StreamReader(lgLine))
                {
                    string oText;
                    do
                    {
                        oText = lSr.ReadLine();
                        if (!ReferenceEquals(oText, null))
                        {
                            try
                            {
                                // A line such as "HiliteColor=123" becomes "123" after removing
                                // the key and the equals sign, and so gives 123; lines containing
                                // "Pre" are skipped.
                                if (oText.Contains("HiliteColor") & !oText.Contains("Pre"))
                                    defInt = Convert.ToInt32(oText.Replace("HiliteColor", "").Replace("=", ""));
                                // The SemiTransparent line sets the flag true only for the value 1
                                // and stops reading, so a HiliteColor line after it is never seen.
                                if (oText.Contains("SemiTransparent"))
                                {
                                    isSemiTransparent = Conversions.ToBoolean(Interaction.IIf(Convert.ToInt32(oText.Replace("SemiTransparent", "").Replace("=", "")) == 1, true, false));
                                    break;
                                }
                            }
                            catch (Exception ex1)
                            {
                                // Any parse failure restores the default color, sets
                                // semi-transparency true and stops reading.
                                defInt = 0x00FF6B2D;
                                isSemiTransparent = true;
                                break;
                            }
                        }
                    }
                    while (oText is not null);
                    lSr.Close();
                }
            }
            // The integer read from the file, or the default, is turned into a color by
            // ConvertInt.
            return ConvertInt(defInt);
        }
        
        /// <summary>
        /// Splits the integer into bytes. On little-endian hosts bytes 0, 1 and 2, least
        /// significant first, become red, green and blue, e.g. 0x00332211 gives red 0x11, green
        /// 0x22, blue 0x33; on big-endian hosts bytes 1 to 3 are used, skipping the most
        /// significant byte.
        /// </summary>
        private Autodesk.Revit.DB.Color ConvertInt(int rgb)
        {
            byte[] result = BitConverter.GetBytes(rgb);
            if (BitConverter.IsLittleEndian)
                return new Autodesk.Revit.DB.Color(result[0], result[1], result[2]);
            else
                return new Autodesk.Revit.DB.Color(result[1], result[2], result[3]);
        }

        /// <summary>
        /// Builds the wall list for reference R with GetLOLWampReferences, which can set
        /// needMessageWallNotPaint and fill lstTeeWarningCurve. It then builds an analytic model
        /// from that list, or sets AM to null when CurrWAMPIdx is -1; the wall list is fetched in
        /// both cases.
        /// </summary>
        internal static bool GetAM(Document doc, UIApplication uiApp, ref clAnaliticModel AM, Reference R, ElementId CurWalltId, int CurrWAMPIdx, List<List<clSection>> LoLTemp, List<clWallAnaliticModel> WAMpTemp, double Epsilon, ref bool needMessageWallNotPaint, ref List<Curve> lstTeeWarningCurve)
        {
            bool GetAM = default;
            List<clWall> lwall;
            lwall = GetLOLWampReferences(doc, uiApp, R, CurWalltId, CurrWAMPIdx, LoLTemp, WAMpTemp, Epsilon, ref needMessageWallNotPaint, ref lstTeeWarningCurve);
            if (CurrWAMPIdx == -1)
            {
                AM = null;
                GetAM = false;
            }
            else
            {
                AM = new clAnaliticModel(doc, uiApp, lwall);
            }

            return GetAM;
        }

        /// <summary>
        /// Returns the first exterior or interior side face of wall WId that lies on the same side
        /// as reference RBase does on wall WIdBase. The method compares whether RBase's horizontal
        /// trace lies right of the base wall line with whether W's first exterior face lies right
        /// of W's line.
        /// </summary>
        public Autodesk.Revit.DB.Reference GetReferenceByAnoterWallAndReference(Document doc, ElementId WId, ElementId WIdBase, Autodesk.Revit.DB.Reference RBase)
        {
            Autodesk.Revit.DB.Wall W = (Autodesk.Revit.DB.Wall)doc.GetElement(WId);
            Autodesk.Revit.DB.Wall Wbase = (Autodesk.Revit.DB.Wall)doc.GetElement(WIdBase);

            Autodesk.Revit.DB.Curve CBase = mGeometricG.ReferenceToHorizontalCurve(doc, RBase);
            iCurve iCrvW = new iCurve(W);
            iCurve iCrvWBase = new iCurve(Wbase);

            List<Autodesk.Revit.DB.Reference> lorInter = (List<Autodesk.Revit.DB.Reference>)HostObjectUtils.GetSideFaces(W, ShellLayerType.Exterior);
            List<Autodesk.Revit.DB.Reference> lirInter = (List<Autodesk.Revit.DB.Reference>)HostObjectUtils.GetSideFaces(W, ShellLayerType.Interior);
            Autodesk.Revit.DB.Curve curSec1 = mGeometricG.ReferenceToHorizontalCurve(doc, lorInter[0]);


            // Same direction and same side picks the exterior face, and same direction with
            // differing sides picks the interior one; when the wall curves run opposite ways the
            // choice is swapped.
            if (iCrvW.IsReversed(iCrvWBase))
            {
                if (mGeometricG.IsRighhtXDirection(doc, iCrvWBase.C, CBase, true) == mGeometricG.IsRighhtXDirection(doc, iCrvW.C, curSec1, true))
                    return lirInter[0];
                else
                    return lorInter[0];
            }
            else
            {
                if (mGeometricG.IsRighhtXDirection(doc, iCrvWBase.C, CBase, true) == mGeometricG.IsRighhtXDirection(doc, iCrvW.C, curSec1, true))
                    return lorInter[0];
                else
                    return lirInter[0];
            }
        }
    }

}
