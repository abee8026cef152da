/*
 * Helpers for painting wall faces in a Revit document: they expand stacked walls into their member
 * walls, wrap walls as analytic models, build a temporary highlight material, check the offsets of
 * hosted railings, assemble an ordered run of wall faces and paint those faces.
 * GetLOLWampReferences starts from one picked wall face and a chain of sections, and walks outward
 * from the picked wall to build a clWall list in chain order. PaintAM paints the faces held in an
 * analytic model's clWall list, and records each face's previous material and painted state before
 * it changes them. The methods that create, delete or paint need an open Revit transaction.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.ApplicationServices;
using System;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Windows.Media;
using Autodesk.Revit.DB.IFC;
using CheckMulti;
using static iCurve;
using System.Windows;
using Autodesk.Revit.DB.Plumbing;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace prjUE
    {
    public partial class prjUEMain : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// Replaces every stacked wall id in allWallIds with the ids of its member walls, and keeps
        /// non-wall elements and plain walls as they are. The exact type test `== typeof(Wall)`
        /// means subclasses of Wall would fall into the non-wall group.
        /// </summary>
        internal static void ExtractStackedMemberidsInsteadStackedWall(Document doc, ref ICollection<ElementId> allWallIds, ref List<clWallAnaliticModel> WAMpTemp)
        {
            // Member ids of each stacked wall, flattened into one list. For example, a stacked
            // wall with three members adds three ids here.
            var query = allWallIds
                        .Select(id => new { id, elem = doc.GetElement(id) })

                        // filter only walls
                        .Where(a => a.elem.GetType() == typeof(Wall))

                        // determine if TRUE stacked wall
                        .Select(a => new { a, walll = (Wall)a.elem })
                        .Where(a => a.walll.IsStackedWall)
                        .Select(a => a.walll.GetStackedWallMemberIds())
                        .SelectMany(f => f)
                        .ToList();
            // Ids of elements whose runtime type is not exactly Wall. They pass through unchanged.
            var query1 = allWallIds
                        .Select(id => new { id, elem = doc.GetElement(id) })

                        // filter elements that are not walls
                        .Where(a => a.elem.GetType() != typeof(Wall))

                        .Select(a => a.id).ToList();

            // Ids of ordinary walls that are not stacked. They also pass through unchanged.
            var query2 = allWallIds
                                    .Select(id => new { id, elem = doc.GetElement(id) })

                                    // filter only walls
                                    .Where(a => a.elem.GetType() == typeof(Wall))

                                    // keep walls that are not stacked
                                    .Select(a => new { a, walll = (Wall)a.elem })
                                    .Where(a => !a.walll.IsStackedWall)
                                    .Select(a => a.a.id).ToList();
            // add Idses from three queries into allWallIds (excluding duplicates)
            allWallIds = query.Union(query1).Union(query2).ToList();
        }
        /// <summary>
        /// Builds an analytic model for one wall from a copy of its location curve and appends it
        /// to WAMpTemp. The cast assumes the wall is placed by a curve.
        /// </summary>
        internal static void AddToWamp(Document doc, List<clWallAnaliticModel> WAMpTemp, Wall w)
        {
            LocationCurve lc = (LocationCurve)w.Location;
            Curve c = lc.Curve;
            // The curve is cloned so the model does not hold the wall's own location curve object.
            Curve crvA = (Curve)c.Clone();
            clWallAnaliticModel WAM = new clWallAnaliticModel(doc, crvA, w);
            WAMpTemp.Add(WAM);
        }

        /// <summary>
        /// For each wall in the model that has a resolved face reference, stores the face's old
        /// state in oldFace, then paints the face and its split regions with newMaterial. Walls
        /// with no reference are skipped.
        /// </summary>
        private static void PaintAM(Document doc, clAnaliticModel AM, ref List<clOldFace> oldFace, Material newMaterial)
        {
            if (!Information.IsNothing(AM.lWall))
                foreach (clWall W in AM.lWall)
                    if (!Information.IsNothing((W.CR.CorrectReference)))
                    {
                        GeometryObject GO = doc.GetElement(W.CR.CorrectReference).GetGeometryObjectFromReference(W.CR.CorrectReference);
                        Face Sel = (Face)GO;
                        // Read before Paint runs, so the material stored is the one the face had
                        // before this call.
                        ElementId OldID = Sel.MaterialElementId;
                        clOldFace oF = new clOldFace();
                        oF.fac = Sel;
                        oF.WallId = W.WW.Id;
                        oF.Origin = clOldFace.GetOrigin(Sel);
                        oF.oldMaterialId = OldID;
                        // Hermite faces get extra point data recorded, in addition to the origin.
                        if (Sel.GetType() == typeof(HermiteFace))
                            oF.GetHSPoints(Sel);

                        // One clFaceSplitter is stored per curve loop of each region. A region
                        // whose edges form two loops (an outer edge and a hole) therefore yields
                        // two entries that share the same face.
                        List<Face> lofSF = (List<Face>)Sel.GetRegions();
                        var loopTo = checked(lofSF.Count - 1);
                        for (int j = 0; j <= loopTo; j++)
                        {
                            var loopTo1 = checked(lofSF[j].GetEdgesAsCurveLoops().Count - 1);
                            for (int i = 0; i <= loopTo1; i++)
                            {
                                clFaceSplitter fs2 = new clFaceSplitter(i, lofSF[j]);
                                fs2.face = lofSF[j];
                                oF.lofSF.Add(fs2);
                            }
                        }

                        // Checked before painting, because after doc.Paint the face would always
                        // report as painted.
                        if (doc.IsPainted(W.WW.Id, Sel))
                            oF.isPaint = true;

                        // The record is added before any painting, so it exists even if a later
                        // Paint call throws.
                        oldFace.Add(oF);
                        doc.Paint(W.WW.Id, Sel, newMaterial.Id);
                        // Each region face is painted separately from the whole face. A region
                        // listed once per loop is painted once per loop.
                        var loopTo2 = checked(oF.lofSF.Count - 1);
                        for (int j = 0; j <= loopTo2; j++)
                            doc.Paint(W.WW.Id, oF.lofSF[j].face, newMaterial.Id);
                    }
        }

        /// <summary>
        /// Recreates the highlight material from scratch on each call, so no leftover settings from
        /// an earlier run remain.
        /// </summary>
        public Material CreateMaterialForSelectingFace(Document doc, string revitVersion)
        {
            var list = new FilteredElementCollector(doc)
     .OfClass(typeof(Material))
     .Cast<Material>().ToList();

            var q = from f in list where f.Name == "TempEnvironmentSelectMaterial" select f;
            // Only the first material with this name is deleted. Deleting it first avoids a name
            // clash in Material.Create.
            if (q.Any())
            {
                doc.Delete(q.ElementAtOrDefault(0).Id);
            }
            bool flag1 = false;
            ElementId id = Material.Create(doc, "TempEnvironmentSelectMaterial");
            Material mat = (Material)doc.GetElement(id);
            // GetHiliteColor sets flag1 through ref. The transparency chosen below depends on that
            // flag.
            mat.Color = GetHiliteColor(revitVersion, ref flag1);
            // This section is for the hilite of PreSelect Face
            mat.UseRenderAppearanceForShading = true;
            // The material is 50% transparent when the flag is set and opaque otherwise.
            mat.Transparency = Convert.ToInt32(Interaction.IIf(flag1, 50, 0));
            var list1 = new FilteredElementCollector(doc)
  .OfClass(typeof(FillPatternElement))
  .Cast<FillPatternElement>();
            // First throws if the document has no solid fill pattern.
            var query = list1.First(a => a.GetFillPattern().IsSolidFill);
            mGeometricG.SetPatternAndColorMaterial(ref mat, mat.Color, query.Id);
            return mat;
        }
        /// <summary>
        /// Returns false only when the user answers No for a wall-hosted railing whose level offset
        /// exceeds half its host wall's width. In every other case it returns true, including when
        /// no railings match.
        /// </summary>
        internal static bool CheckRailingOnOffset(Document doc, List<ElementId> ids)
        {
            List<Railing> lRail = new FilteredElementCollector(doc)
            .OfClass(typeof(Railing))
            .Cast<Railing>()
            .Where(a => ids.Contains(a.Id)).ToList();
            if (lRail.Any())
            {
                foreach (Railing r in lRail.ToList())
                {
                    double rOffset = r.get_Parameter(BuiltInParameter.LEVEL_OFFSET_PARAM).AsDouble();

                    if (doc.GetElement(r.HostId)?.GetType() == typeof(Wall))
                    {
                        Wall w = (Wall)doc.GetElement(r.HostId);
                        // Example: a wall 0.5 ft wide and a railing offset of 0.3 ft gives 0.3 >
                        // 0.25, so the prompt appears. Only the first railing that goes past this
                        // limit is asked about, because either answer returns at once.
                        if (rOffset > w.Width / 2)
                        {
                            if (System.Windows.Forms.MessageBox.Show(MultiLangController.GetStringValueByVariableName("msgParameterMoreText"), MultiLangController.GetStringValueByVariableName("msgCaptionAttention"), System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                            {
                                return true;
                            }
                            else
                                return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the ordered list of wall faces along the section chain LoLTemp[CurrWAMPIdx],
        /// whose entries' id values index into WAMpTemp. The picked reference R seeds the list,
        /// then neighbours are added forward and backward from the picked wall's position.
        /// </summary>
        internal static List<clWall> GetLOLWampReferences(Document doc, UIApplication uiapp, Reference R, ElementId CurWalltId, int CurrWAMPIdx, List<List<clSection>> LoLTemp,
                                                                List<clWallAnaliticModel> WAMpTemp, double Epsilon, ref bool needMessageSomeWallNotPaint, ref List<Curve> lstTeeWarningCurve)
        {
            List<clWall> lW = new List<clWall>();
            // If the current wall is not found in the chain, q stays 0, and the chain is treated
            // as starting at the picked wall.
            int q = default;
            var loopTo = checked(LoLTemp[CurrWAMPIdx].Count - 1);
            for (int i = 0; i <= loopTo; i++)
            {
                int v1 = LoLTemp[CurrWAMPIdx][i].id;
                if (WAMpTemp[v1].WallId == CurWalltId)
                {
                    q = i;
                    break;
                }
            }
            clWall W = new clWall(doc, uiapp, R);
            Wall w = (Wall)doc.GetElement(R);
            W.CrvZ0 = mFunction.CurveUp(mGeometricG.GetHorizontalCurve(W.crvls[0], w), 0.0d, "GetLOLWampReferences");
            clCheckRight CR = new clCheckRight(doc, w, W.CrvZ0, R);
            W.CR = CR;
            lW.Add(W);


            // Forward pass: each next wall's exterior and interior side faces are compared with
            // the last face in the list, and clCheckRight picks which side continues the run.
            var loopTo2 = checked(LoLTemp[CurrWAMPIdx].Count - 2);

            for (int i = q; i <= loopTo2; i++)
            {
                int v1 = LoLTemp[CurrWAMPIdx][i].id;
                Wall v2 = (Wall)doc.GetElement(WAMpTemp[v1].WallId);
                int v3 = LoLTemp[CurrWAMPIdx][checked(i + 1)].id;
                Wall v4 = (Wall)doc.GetElement(WAMpTemp[v3].WallId);
                List<Reference> localGetSideFaces = (List<Reference>)HostObjectUtils.GetSideFaces(v4, ShellLayerType.Exterior);
                List<Reference> localGetSideFaces2 = (List<Reference>)HostObjectUtils.GetSideFaces(v4, ShellLayerType.Interior);
                Curve v = mGeometricG.ReferenceToHorizontalCurve(doc, lW[checked(lW.Count - 1)].CurrentReference);
                Curve v5 = mGeometricG.ReferenceToHorizontalCurve(doc, localGetSideFaces[0]);
                Curve v6 = mGeometricG.ReferenceToHorizontalCurve(doc, localGetSideFaces2[0]);

                clCheckRight v7 = new clCheckRight(doc, v2, v4, v, v5, v6, localGetSideFaces[0], localGetSideFaces2[0], Epsilon);
                clWall c = new clWall(doc, uiapp, v7);
                lW.Add(c);

            }
            // Backward pass: the same comparison against the first face, inserting at the front.
            // Example: a chain of 4 with q = 1 gets entries 2 and 3 appended, then entry 0
            // inserted before, so the list ends in chain order.
            for (int i = q; i >= 1; i = checked(i + -1))
            {
                int v1 = LoLTemp[CurrWAMPIdx][i].id;
                Wall v2 = (Wall)doc.GetElement(WAMpTemp[v1].WallId);
                int v3 = LoLTemp[CurrWAMPIdx][checked(i - 1)].id;
                Wall v4 = (Wall)doc.GetElement(WAMpTemp[v3].WallId);
                List<Reference> localGetSideFaces = (List<Reference>)HostObjectUtils.GetSideFaces(v4, ShellLayerType.Exterior);
                List<Reference> localGetSideFaces2 = (List<Reference>)HostObjectUtils.GetSideFaces(v4, ShellLayerType.Interior);
                Curve v = mGeometricG.ReferenceToHorizontalCurve(doc, lW[0].CurrentReference);
                Curve v5 = mGeometricG.ReferenceToHorizontalCurve(doc, localGetSideFaces[0]);
                Curve v6 = mGeometricG.ReferenceToHorizontalCurve(doc, localGetSideFaces2[0]);

                clCheckRight v7 = new clCheckRight(doc, v2, v4, v, v5, v6, localGetSideFaces[0], localGetSideFaces2[0], Epsilon);
                clWall c = new clWall(doc, uiapp, v7);
                lW.Insert(0, c);
            }


            // The correct curve must be resolved for every wall before the pair checks below,
            // because those checks read CR.CorrectCurveReference.
            var loopTo5 = checked(lW.Count - 1);
            for (int i = 0; i <= loopTo5; i = checked(i + 1))
            {
                lW[i].CR.GetCorrectCurve();
                lW[i].patternName = lW[i].WW.Name;

            }


            // Pairs where the first wall is not above the second are passed to CrossCorrection.
            // Any exception from it is discarded, so the pair stays uncorrected.
            var loopTo6 = checked(lW.Count - 2);
            for (int v1 = 0; v1 <= loopTo6; v1 = checked(v1 + 1))
                if (!lW[v1].FirstWallAboveSecondWall(lW[checked(v1 + 1)]))
                    try
                    {
                        CrossCorrection(doc, v1, ref lW);
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        ProjectData.ClearProjectError();
                    }
            needMessageSomeWallNotPaint = false;
            int vi = 0;
            // The bound is re-read on each pass because connecting walls are inserted into lW
            // during the loop.
            while (vi <= checked(lW.Count - 2))
            {
                if (lW[vi].isOverlap)
                    vi = checked(vi + 1);
                else
                {


                    // When two neighbouring curves touch, a connecting clWall built from the pair
                    // is inserted between them.
                    if (mGeometricG.IsTorchTouch(lW[vi].CR.CorrectCurveReference, lW[checked(vi + 1)].CR.CorrectCurveReference))
                    {

                        clWall NW = new clWall(doc, uiapp, lW[vi], lW[checked(vi + 1)]);
                        // A connector that carries both warning flags is not inserted. Its curve
                        // is saved for the caller, and the flag is raised so the caller knows some
                        // walls were left unpainted.
                        if (NW.isWarning & NW.isWarningColor)
                        {
                            lstTeeWarningCurve.Add(NW.CR.CorrectCurveReference);
                            needMessageSomeWallNotPaint = true;
                            vi = checked(vi + 1);
                            continue;
                        }

                        NW.CrvZ0 = mFunction.CurveUp(NW.CR.CorrectCurveReference, 0.0d, "GetLOLWampReferences");
                        lW.Insert(checked(vi + 1), NW);
                        if (!lW[checked(vi + 1)].isWarning)
                            lW[checked(vi + 1)].patternName = lW[vi].WW.Name;

                        // Together with the increment below this moves past the inserted
                        // connector, so the next pair checked is the connector's right neighbour
                        // and the original next wall.
                        vi = checked(vi + 1);
                    }
                    vi = checked(vi + 1);
                }

            }
            return lW;
        }



    }


}
