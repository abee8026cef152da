/*
 * Rebuilds an unfolded wall layout in the active elevation view from the stored settings of an
 * earlier layout, inside one transaction group. Execute first checks the view, shows the settings
 * window, and saves dimension and tag data from the old drawing before the view is cleaned. It
 * then finds the stored walls in an associated 3D view and rejects cross-section, tapered or
 * disconnected walls. For each analytic model it computes front, back and existing earth lines,
 * then draws wall regions, foundations, railings, earth, grids, dimensions and an optional
 * elevation scale. Finally it stores the new settings, assimilates the group and reports warnings.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

using CheckMulti;

using CrossSection;

using EnvDimensionManager;
using EnvDimensionManager.DimensionClass;
using EnvDimensionManager.TagClass;

using VALRARO.Command;
using VALRARO.MVVM.Entities;
using VALRARO.MVVM.VM;
using VALRARO.Storage;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

using MultiLan;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;

using FenriTro.Refactoring;
using FenriTro.Refactoring.Entities;
using FenriTro.Refactoring.Links;
using FenriTro.Refactoring.Points;
using FenriTro.Refactoring.SmallFunction;
using static FenriTro.Refactoring.UESettings;
using FenriTro.Refactoring.UIRevit;

using Visibility = System.Windows.Visibility;
using MessageBox = System.Windows.Forms.MessageBox;
using DialogResult = System.Windows.Forms.DialogResult;

namespace prjUE;

/// <summary>
/// Manual transaction mode lets Execute open its own transaction group and transactions.
/// IsCommandAvailable limits the command to elevation views.
/// </summary>
[Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
[Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
public class prjUEUpdateCommand : IExternalCommand, IExternalCommandAvailability
{
    /// <summary>
    /// Nearly all work runs inside one TransactionGroup. Checks before the first drawing
    /// transaction roll the group back on failure, so the model is left as it was. Cancels raised
    /// later through prjUEMain.FunctionResult return straight away. Success ends with Assimilate,
    /// which merges all inner transactions into a single undo step.
    /// </summary>
    public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
    {
        var clCheck = new clCheck(revit.Application, System.Reflection.Assembly.GetExecutingAssembly().Location);
        UIApplication uiapp = revit.Application;
        // iCurve is initialised with the application here, before mGeometricG.NiC and the iCurve
        // constructor are used on the sweep line further down.
        iCurve.Init(uiapp);
        Autodesk.Revit.ApplicationServices.Application app = uiapp.Application;
        UIDocument uidoc = uiapp.ActiveUIDocument;
        var isTextBehind = false;
        Document doc = revit.Application.ActiveUIDocument.Document;
        // Fallback tolerance. It is replaced by half the widest wall plus 0.01 once the walls are
        // known, and is then passed to mRecurs.GetWallLists and prjUEMain.InitLOAM.
        double ddz = 1.51;
        View view = doc.ActiveView;

        // The view must carry wall layout storage written by an earlier layout. Otherwise the
        // command stops before any transaction or window is opened.
        if (!EnvWallLayoutSettingsStorage.DoesElementHaveStorage(view))
        {
            MessageBox.Show(MultiLangController.GetStringValueByVariableName("msgViewDoesntHaveWallLayoutData"),
                MultiLangController.GetStringValueByVariableName("msgCaptionMessage"));
            return Result.Cancelled;
        }


        // A direct cast that throws if the active view is not a ViewSection. IsCommandAvailable
        // only enables the command on ViewSection elevations, so this normally holds.
        ViewSection viewSection = (ViewSection)view;
        List<clAnaliticModel> lWallAnalitic = new List<clAnaliticModel>();

        List<Curve> lForwardEarth = new List<Curve>();
        // Holds EnvDimension and EnvTag objects read from the old drawing. They are re-attached to
        // the new filled regions after drawing.
        List<object> dimensionsDataUpdate = new List<object>();

        // Ids of new wall, foundation and railing elements. The listOfNewFe, listOfNewFh and
        // deleted lists are filled by DrawEarth, and all four feed the dimension remapping.
        List<ElementId> listOfNewFr = new List<ElementId>();
        List<ElementId> listOfNewFe = new List<ElementId>();
        List<ElementId> listOfNewFh = new List<ElementId>();
        List<ElementId> deleted = new List<ElementId>();
        //collect necessory parameters

        string keyRDP = "SOFTWARE\\IT\\ABT\\";

        // The settings window runs before any change. The layout proceeds only if
        // ViewModelManager.GetApply() reports that the user applied it; otherwise Execute returns
        // Cancelled through the final else.
        clShow clShow = new clShow(uiapp, uidoc, ApplicationSettings.LibraryFileName);
        clShow.CreateAndSetupWindow(view);
        if (ViewModelManager.GetApply())
        {
            using TransactionGroup tg = new(doc);
            tg.IsFailureHandlingForcedModal = false;
            tg.Start(MultiLangController.GetStringValueByVariableName("windowWallLayout"));

            // This transaction is started once per analytic model and committed before drawing
            // begins. Its failure options, with the WarningSwallower preprocessor, are reused by
            // the Draw and Draw Earth transactions and passed to Draw2DWall and the foundation
            // drawing.
            Transaction trCutTmp = new(doc, "Unfolded Edit");
            FailureHandlingOptions failOpt = trCutTmp.GetFailureHandlingOptions();
            failOpt.SetFailuresPreprocessor(new WarningSwallower());
            trCutTmp.SetFailureHandlingOptions(failOpt);

            // The filled regions and the curves on the three localized line styles make up the old
            // drawing. Their dimension and tag data must be read now, because CleanView removes
            // these elements right after.
            IEnumerable<ElementId> collectAllFilledRegionsFromView = FenriTro.Refactoring.SmallFunction.CommonUtils.GetAllFilledRegionsFromView(doc, viewSection);
            IEnumerable<ElementId> collectAllCurvesFromView1 = FenriTro.Refactoring.SmallFunction.CommonUtils.GetAllCurvesFromView(doc, viewSection, MultiLangController.GetStringValueByVariableName("textBehindFrontLineName"));
            IEnumerable<ElementId> collectAllCurvesFromView2 = FenriTro.Refactoring.SmallFunction.CommonUtils.GetAllCurvesFromView(doc, viewSection, MultiLangController.GetStringValueByVariableName("textBehindBackLineName"));
            IEnumerable<ElementId> collectAllCurvesFromView3 = FenriTro.Refactoring.SmallFunction.CommonUtils.GetAllCurvesFromView(doc, viewSection, MultiLangController.GetStringValueByVariableName("textBehindExistingLineName"));

            dimensionsDataUpdate =
                DimensionManager.GetAllDimensionsDataFromElementsWallLayout(
                    doc,
                    collectAllFilledRegionsFromView
                        .Concat(collectAllCurvesFromView1)
                        .Concat(collectAllCurvesFromView2)
                        .Concat(collectAllCurvesFromView3),
                    new ValueTuple<string, string, string>(
                        MultiLangController.GetStringValueByVariableName("textBehindFrontLineName"),
                        MultiLangController.GetStringValueByVariableName("textBehindBackLineName"),
                        MultiLangController.GetStringValueByVariableName("textBehindExistingLineName")));

            // Entries sharing an element id are dropped before remapping, so one annotation is not
            // recreated twice.
            RemoveDuplicates(ref dimensionsDataUpdate);

            FenriTro.Refactoring.SmallFunction.CommonUtils.CleanView(doc, viewSection);

            string keyRcp = keyRDP;
            double thicknessLeft = ViewModelManager.MainViewModel.DistanceToFrontLineInternal;
            double thicknessRight = ViewModelManager.MainViewModel.DistanceToBackLineInternal;
            bool cutWallRegionByFrontLine = ViewModelManager.MainViewModel.CutWallRegionByFrontLine;
            // Reads the "bExceptionSet" value under keyRcp, with "1" passed as the default. The
            // result is true only when the value is exactly "1" (binary, case-sensitive compare):
            // "1" gives true, "0" gives false. When false, the `when (bExceptionSet)` filters
            // below no longer catch anything, so exceptions from earth lines, wall drawing and
            // existing lines propagate out of Execute.
            bool bExceptionSet = Conversions.ToBoolean(Interaction.IIf(Operators.CompareString(clReestrParam.GetValue("bExceptionSet", keyRcp, "1"), "1", false) == 0, true, false));

            VisibilitySettingsBySurfaceType visibilitySettingsBySurfaceType = new VisibilitySettingsBySurfaceType(
                ViewModelManager.MainViewModel.AdjacentCategoryToposurface,
                ViewModelManager.MainViewModel.AdjacentCategoryToposolid,
                ViewModelManager.MainViewModel.AdjacentCategoryFloor,
                ViewModelManager.MainViewModel.AdjacentCategoryRoof,
                ViewModelManager.MainViewModel.AdjacentCategoryStairsRamp,
                ViewModelManager.MainViewModel.AdjacentCategoryRoad,
                ViewModelManager.MainViewModel.AdjacentCategoryHardscape);

            // The values from here down are read from MainViewModel once, so the loop below works
            // on a fixed snapshot of the window's settings.
            bool joinRegions = ViewModelManager.MainViewModel.JoinWallRegions;
            bool checkPreviousPhase = ViewModelManager.MainViewModel.AlwaysShowThePreviousPhase;

            // Provisional value. It is recomputed after both thicknesses are widened by the wall
            // width and spacing.
            double maxDistance = Math.Max(thicknessLeft, thicknessRight);

            bool showElevationScale = ViewModelManager.MainViewModel.ShowVerticalScale;
            string baseLevelForElevationScaleId = ViewModelManager.MainViewModel.VerticalScaleSelectedElevationBase.Id;
            double elevationScaleStep = ViewModelManager.MainViewModel.VerticalScaleStepInternal;
            bool showElevationScaleRightSpotElevation = ViewModelManager.MainViewModel.VerticalScaleRightSpotElevation;
            bool showElevationScaleLeftSpotElevation = ViewModelManager.MainViewModel.VerticalScaleLeftSpotElevation;
            ElementId elevationScaleLineStyle = ViewModelManager.MainViewModel.VerticalScaleSelectedLineStyle.Id;
            ElementId elevationScaleSpotElevationType = ViewModelManager.MainViewModel.VerticalScaleSelectedSpotElevationType.Id;
            bool isAnalyzeAdjacentSurfacesFromLinks = ViewModelManager.MainViewModel.AnalyzeAdjacentSurfacesFromLinks;
            double solidElevation = ViewModelManager.MainViewModel.SolidElevation;

            var points = ViewModelManager.MainViewModel.LocationSplineControlPoints;
            // Built from the stored control points. It is used only to locate the stored walls and
            // the first wall's reference; a second BaseLocationCurve, built from the new geometry,
            // is the one saved at the end.
            BaseLocationCurve analyticModelBaseLocationCurveInitial =
                new BaseLocationCurve(doc, points, solidElevation);


            // Get 3d view id from settings
            ElementId associated3DViewId = ViewModelManager.MainViewModel.Associated3DView.Id;
            // Walls are searched only in the associated 3D view, so a missing view id or a deleted
            // view ends the command with the group rolled back.
            if (associated3DViewId == ElementId.InvalidElementId)
            {
                tg.RollBack();
                MessageBox.Show(
                    MultiLangController.GetStringValueByVariableName("msgAssociatedViewNotFound"),
                    MultiLangController.GetStringValueByVariableName("msgCaptionMessage"));
                return Result.Cancelled;
            }

            Element element = doc.GetElement(associated3DViewId);
            if (element == null)
            {
                tg.RollBack();
                MessageBox.Show(
                    MultiLangController.GetStringValueByVariableName("msgAssociatedViewNotFound"),
                    MultiLangController.GetStringValueByVariableName("msgCaptionMessage"));
                return Result.Cancelled;
            }

            // A direct cast. The stored id is expected to point at a View3D.
            View3D view3D = (View3D)element;

            // Find wall elements in 3d view
            FilteredElementCollector collector = new FilteredElementCollector(doc, associated3DViewId);

            // A collector scoped to a view id returns only elements visible in that view. Walls
            // hidden in the 3D view are therefore never candidates.
            List<Element> any = collector.OfClass(typeof(Autodesk.Revit.DB.Wall)).ToList();

            // Find walls from settings
            List<ElementId> wallsId = analyticModelBaseLocationCurveInitial.FindWalls(any);
            // None of the visible walls matched the stored location curve. Nothing can be updated.
            if (!wallsId.Any())
            {
                tg.RollBack();
                MessageBox.Show(
                    MultiLangController.GetStringValueByVariableName("msgNoWallsToUpdate"),
                    MultiLangController.GetStringValueByVariableName("msgCaptionMessage"));
                return Result.Cancelled;
            }

            Wall firstWall = (Wall)doc.GetElement(wallsId.First());
            // The reference found for the first matched wall is passed to InitLOAM. A null
            // reference stops the command with the same message as finding no walls.
            Reference firstWallReference = analyticModelBaseLocationCurveInitial.FindReferenceForWall(firstWall);

            if (firstWallReference == null)
            {
                tg.RollBack();
                MessageBox.Show(
                    MultiLangController.GetStringValueByVariableName("msgNoWallsToUpdate"),
                    MultiLangController.GetStringValueByVariableName("msgCaptionMessage"));
                return Result.Cancelled;
            }

            // The cross-section check runs only when the host version parses as a number of at
            // least 2021. For example, "2020" skips it and a non-numeric string skips it.
            if (Versioned.IsNumeric(uiapp.Application.VersionNumber) &&
                Convert.ToInt32(uiapp.Application.VersionNumber) >= 2021)
            {
                for (int i = 0; i <= wallsId.Count - 1; i++)
                {
                    ElementId ss = wallsId[i];
                    if (ClCrossSection.HasCrossSection(doc, ss))
                    {
                        TaskDialog.Show(MultiLangController.GetStringValueByVariableName("msgCaptionMessage"), MultiLangController.GetStringValueByVariableName("msgDoesNotWorkWithSlantedText"));
                        tg.RollBack();
                        return Result.Cancelled;
                    }
                }
            }

            // The tapered check runs only for versions 2022 and later. Any tapered wall rolls back
            // the group.
            if (Versioned.IsNumeric(uiapp.Application.VersionNumber) &&
                Convert.ToInt32(uiapp.Application.VersionNumber) >= 2022)
            {
                for (int i = 0; i <= wallsId.Count - 1; i++)
                {
                    ElementId ss = wallsId[i];
                    Wall s = (Wall)doc.GetElement(wallsId[i]);
                    if (ClCrossSection.IsTapered(doc, ss))
                    {
                        TaskDialog.Show(MultiLangController.GetStringValueByVariableName("msgCaptionMessage"), MultiLangController.GetStringValueByVariableName("msgDoesNotWorkWithTaperedText"));
                        tg.RollBack();
                        return Result.Cancelled;
                    }
                }
            }


            List<clWallAnaliticModel> lwam = new List<clWallAnaliticModel>();
            List<Wall> lWall = new List<Wall>();

            ICollection<ElementId> wallsCollection = wallsId;
            // Stacked walls are replaced by their member ids through the ref collection. The cast
            // back to List<ElementId> requires that the call leaves a List in place, otherwise it
            // throws.
            prjUEMain.ExtractStackedMemberidsInsteadStackedWall(doc, ref wallsCollection, ref lwam);
            wallsId = (List<ElementId>)wallsCollection;

            List<ElementId> lsSplitMove = new List<ElementId>();
            // The list used for the connectivity check below is narrowed by two filters. wallsId
            // itself keeps the full, expanded set for drawing.
            lsSplitMove = mGeometricG.DistinctWallInStack(doc, wallsId);
            lsSplitMove = prjUEMain.DistinctVerticalWall(doc, lsSplitMove);


            // Depth-first search over lsSplitMove using an explicit stack. Adjacency is taken from
            // BelongWall with argument 0 and 1, limited to ids in lsSplitMove. Each connected
            // group becomes one chain, and visited ensures every id lands in exactly one chain.
            HashSet<ElementId> visited = new HashSet<ElementId>();
            var chains = new List<List<ElementId>>();
            foreach (ElementId start in lsSplitMove)
            {
                if (visited.Contains(start))
                {
                    continue;
                }

                var comp = new List<ElementId>();
                Stack<ElementId> st = new Stack<ElementId>();
                st.Push(start);
                while (st.Count > 0)
                {
                    ElementId cur = st.Pop();
                    // An id can be pushed more than once before it is popped, so it is checked
                    // again here.
                    if (visited.Contains(cur))
                    {
                        continue;
                    }

                    visited.Add(cur);
                    comp.Add(cur);
                    // Ids that do not resolve to a Wall still count as members of the chain, but
                    // they contribute no neighbours.
                    if (!(doc.GetElement(cur) is Wall parentWall))
                    {
                        continue;
                    }

                    List<ElementId> adj = new List<ElementId>();
                    adj.AddRange(mGeometricG.BelongWall(doc, parentWall, lsSplitMove, 0));
                    adj.AddRange(mGeometricG.BelongWall(doc, parentWall, lsSplitMove, 1));
                    foreach (ElementId adjacent in adj)
                    {
                        if (adjacent == cur)
                        {
                            continue;
                        }

                        if (!visited.Contains(adjacent))
                        {
                            st.Push(adjacent);
                        }
                    }
                }

                if (comp.Count > 0)
                {
                    chains.Add(comp);
                }
            }
            // More than one chain means the walls do not form a single connected run. For example,
            // A–B joined and C standing apart gives two chains and the command cancels. An empty
            // list gives zero chains and passes.
            if (chains.Count > 1)
            {
                MessageBox.Show(MultiLangController.GetStringValueByVariableName("msgWallsNotConnectedText"),
                    MultiLangController.GetStringValueByVariableName("msgCaptionMessage"));
                tg.RollBack();
                return Result.Cancelled;
            }

            // Only elements whose runtime type is exactly Wall are kept. Each one is checked again
            // for a cross section, then added to lWall and to the analytic models through
            // AddToWamp.
            for (int i = 0; i <= wallsId.Count - 1; i++)
            {
                Element ddr = doc.GetElement(wallsId[i]);
                if (ddr.GetType() == typeof(Autodesk.Revit.DB.Wall))
                {
                    Wall w = (Wall)doc.GetElement(wallsId[i]);
                    if (Versioned.IsNumeric(revit.Application.Application.VersionNumber) &&
                        Convert.ToInt32(revit.Application.Application.VersionNumber) >= 2021)
                    {
                        if (ClCrossSection.HasCrossSection(doc, wallsId[i]))
                        {
                            TaskDialog.Show(MultiLangController.GetStringValueByVariableName("msgCaptionMessage"),
                                MultiLangController.GetStringValueByVariableName("msgDoesNotWorkWithSlantedText"));
                            tg.RollBack();
                            return Result.Cancelled;
                        }
                    }

                    lWall.Add(w);

                    prjUEMain.AddToWamp(doc, lwam, w);
                }
            }

            if (lWall.Count > 0)
            {
                // Tolerance from the widest wall. For example, widths 0.6 and 1.0 give 1.0 / 2 +
                // 0.01 = 0.51.
                ddz = lWall.Max(f => f.Width) / 2 + 0.01;
            }

            List<List<clSection>>
                wallsize = null;

            // wallsize is passed in as null and filled by reference. subWallList is then refined
            // in place by ParseLoL and UNIONLOL, which also update lwam.
            List<List<clSection>> subWallList = mRecurs.GetWallLists(doc, ref lwam, ref wallsize, ddz);

            mGeometricG.ParseLoL(ref subWallList, ref lwam);
            mGeometricG.UNIONLOL(doc, ref subWallList, ref lwam);

            List<clOldFace> oldFace = null;
            clAnaliticModel analiticModel = null;
            // Fills lWallAnalitic, lForwardEarth, analiticModel, isTextBehind and oldFace through
            // ref parameters, using trCutTmp for any temporary edits. setupElevationView then
            // adjusts analiticModel for this view. Its isXYChange flag is copied to every model at
            // the start of each pass.
            prjUEMain.InitLOAM(doc, uiapp, uidoc, ddz, ref isTextBehind, ref analiticModel,
                ref lWallAnalitic, ref lForwardEarth, trCutTmp, wallsId, lwam, lWall, subWallList, ref oldFace,
                firstWallReference, null);

            prjUEMain.setupElevationView(viewSection, doc, ref analiticModel);

            bool isXYChange = analiticModel.isXYChange;
            bool allFrontLinesAreFound = true;

            List<clWarningRailingTransfer> wList = new List<clWarningRailingTransfer>();

            double maxDistanceToGrid = 0;
            // Finds the widest WallWidth across all models, skipping null entries. Each model must
            // hold at least one non-null wall, because Max on an empty sequence throws.
            for (int i = 0; i <= lWallAnalitic.Count - 1; i++)
            {
                double md = maxDistanceToGrid;
                maxDistanceToGrid = Math.Max(md,
                    lWallAnalitic[i].lWall
                        .Where(f => !Information.IsNothing(f)).Select(f => f.WallWidth)
                        .ToList().Max());
            }

            double space = 0.1;
            // Both offsets are widened by half the widest wall plus a 0.1 margin. For example, 3.0
            // with a widest wall of 1.0 gives 3.0 + 0.5 + 0.1 = 3.6. maxDistance then takes the
            // larger of the two.
            thicknessRight = thicknessRight + maxDistanceToGrid / 2 + space;
            thicknessLeft = thicknessLeft + maxDistanceToGrid / 2 + space;
            maxDistance = Math.Max(thicknessLeft, thicknessRight);

            List<Curve> liner = new List<Curve>();
            try
            {
                // Builds the sweep line from all models and the forward earth curves, then removes
                // duplicates with CurveComparerRentaVex. Any exception is swallowed, leaving liner
                // as built so far.
                liner = prjUEMain.getSumCurves(lWallAnalitic, lForwardEarth);

                liner = liner.Distinct(new CurveComparerRentaVex()).ToList();
                // Where the end of one curve is more than 0.01 from the start of the next, a
                // bridging line is inserted at i + 1. The bound is re-read on each pass, so
                // inserted lines are covered. The inserted line ends where the next curve starts,
                // so it never triggers a further insert.
                for (int i = 0; i <= liner.Count - 2; i++)
                {
                    iCurve curv1 = mGeometricG.NiC(liner[i]);
                    iCurve curv2 = mGeometricG.NiC(liner[i + 1]);
                    if (curv1.EndPoint().DistanceTo(curv2.StartPoint()) > 0.01)
                    {
                        iCurve newI = new iCurve(curv1.EndPoint(), curv2.StartPoint());
                        liner.Insert(i + 1,
                            newI.C);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            List<Curve> locationCurveBreaks = prjUEMain.getSumOfWallLocationCurves(lWallAnalitic);
            // Collects the 3D base frames of every wall that has one. Together with the location
            // breaks and liner, they define the location curve saved to storage at the end.
            List<Curve> centerLines = lWallAnalitic.SelectMany(x => x.lWall
                .Where(w => w.BaseFrame3D != null)
                .SelectMany(w => w.BaseFrame3D)).ToList();
            BaseLocationCurve analyticModelBaseLocationCurve = new BaseLocationCurve(doc, locationCurveBreaks, liner,
                centerLines);

            // Every model is shifted along the completed liner by the widest wall width. This is
            // why liner is finished before this loop runs.
            for (int i = 0; i <= lWallAnalitic.Count - 1; i++)
            {
                analiticModel = lWallAnalitic[i];
                analiticModel.Shift(liner, maxDistanceToGrid);
            }

            prjUEMain.CreateTorcWallBetweenAM(doc, revit.Application, ref lWallAnalitic);

            // Gets the linked elements along the liner, when links are to be analysed. Their phase
            // mapping is checked only if any were found.
            List<ElementsInLink> cll = prjUEMain.GetRevitLinks(doc, liner, view3D, isAnalyzeAdjacentSurfacesFromLinks);

            if (cll.Any())
            {
                bool boolCheckLinksPhase = LinksBL.CheckLinksPhaseMapping(doc, cll);
                if (!boolCheckLinksPhase)
                {
                    // A failed phase-mapping check asks the user. Cancel rolls back. CommandLink1
                    // rolls back, selects the first link and posts the Type Properties command,
                    // which Revit runs after this command returns. Any other result carries on
                    // with the mismatch.
                    var taskDialogResult = UIDialog.GetDialogResult();

                    switch (taskDialogResult)
                    {
                        case Autodesk.Revit.UI.TaskDialogResult.Cancel:
                            tg.RollBack();
                            return Result.Cancelled;
                        case Autodesk.Revit.UI.TaskDialogResult.CommandLink1:
                        {
                            tg.RollBack();
                            uidoc.Selection.SetElementIds(new List<ElementId>() { cll.First().LinkId });
                            RevitCommandId postableCommandId = RevitCommandId.LookupPostableCommandId(PostableCommand.ElementTypeProperties);
                            if (postableCommandId != null)
                            {
                                revit.Application.PostCommand(postableCommandId);
                            }

                            return Result.Cancelled;
                        }
                    }
                }
            }

            // Declared outside the model loop. Once set by a previous-phase pass, it is used to
            // restore the 3D view's phase in each finally block.
            ElementId currentPhaseId = null;

            for (int p = 0; p <= lWallAnalitic.Count - 1; p++)
            {
                lWallAnalitic[p].isXYChange = isXYChange;
                // Opens the per-model transaction. It stays open through earth and railing work
                // until the commit just before drawing.
                trCutTmp.Start();
                bool checkRailingOnOffset = prjUEMain.CheckRailingOnOffset(doc, wallsId);

                // Each model gets its own progress form, closed after the earth is drawn.
                // FunctionResult is shared state on prjUEMain and is polled between steps; once it
                // reads Cancelled, the command returns.
                formProgressWPF formProgress = prjUEMain.ShowForm(uiapp, tg, trCutTmp, keyRDP);
                ExtremumCoords extremumCoords = new ExtremumCoords();
                // Computes the model's extreme coordinates widened by maxDistance. These
                // coordinates bound the element searches below.
                prjUEMain.MinMaxXYWork(lWallAnalitic[p], maxDistance, ref extremumCoords);
                formProgress = prjUEMain.SetProgressBar(formProgress, 1);
                if (prjUEMain.FunctionResult == Result.Cancelled)
                {
                    return Result.Cancelled;
                }

                // Two candidate sets are built. toDelete feeds the existing-earth lines, and
                // preBoundingBoxCollection feeds the front and back earth lines. With the
                // previous-phase option, toDelete is replaced by elements visible in an earlier
                // phase; otherwise it is cut down to ids also visible in the 3D view.
                List<ElementId> toDelete = prjUEMain.AddExistElements(doc, visibilitySettingsBySurfaceType);
                List<ElementId> preBoundingBoxCollection = prjUEMain.GetVisibleElementIds(doc, visibilitySettingsBySurfaceType, view3D);
                if (cll.Any())
                {
                    prjUEMain.GetExistsElementsInLink(doc, view3D, cll, visibilitySettingsBySurfaceType);
                }

                if (checkPreviousPhase)
                {
                    toDelete = prjUEMain.GetVisibleIdsFromPreviousPhase(doc, visibilitySettingsBySurfaceType);
                }
                else
                {
                    toDelete = toDelete.Where(preBoundingBoxCollection.Contains).ToList();
                }

                formProgress = prjUEMain.SetProgressBar(formProgress, 2);
                if (prjUEMain.FunctionResult == Result.Cancelled)
                {
                    return Result.Cancelled;
                }

                // Removing toDelete keeps the two sets disjoint, so no element is used for both
                // the new earth line and the existing one.
                preBoundingBoxCollection = preBoundingBoxCollection.Except(toDelete).ToList();

                // Each set is trimmed twice, first by DeleteUnBoundingBoxElement and then to
                // elements inside the model's box around its walls.
                prjUEMain.DeleteUnBoundingBoxElement(doc, ref preBoundingBoxCollection, view3D);

                preBoundingBoxCollection = prjUEMain.GetElementsInBox(doc, preBoundingBoxCollection, extremumCoords,
                    lWallAnalitic[p].lWall, maxDistance, view3D);

                prjUEMain.DeleteUnBoundingBoxElement(doc, ref toDelete, view3D);

                toDelete = prjUEMain.GetElementsInBox(doc, toDelete, extremumCoords, lWallAnalitic[p].lWall, maxDistance, view3D);

                formProgress = prjUEMain.SetProgressBar(formProgress, 3);
                if (prjUEMain.FunctionResult == Result.Cancelled)
                {
                    return Result.Cancelled;
                }

                // Shared by reference across both SetEarthLine calls and across all walls of the
                // model, so a state set for one wall carries into the next.
                bool checkPreviousElements = true;

                for (int j = 0; j <= lWallAnalitic[p].lWall.Count - 1; j++)
                {
                    if (prjUEMain.FunctionResult == Result.Cancelled)
                    {
                        return Result.Cancelled;
                    }

                    // Walls flagged isTorc get no earth lines of their own. Their forward earth is
                    // bridged from the neighbouring walls further down.
                    if (!lWallAnalitic[p].lWall[j].isTorc)
                    {
                        try
                        {
                            // The front line is probed along ForwardDirection scaled by the
                            // widened left offset, and the back line along BackwardDirection
                            // scaled by the right offset. The end points of the previous wall are
                            // passed in for each side.
                            clFB directionEarthVector = lWallAnalitic[p].lWall[j].GetForwardBackwardDirection();
                            XYZ previousForward = null;
                            XYZ previousBackward = null;
                            prjUEMain.GetPreviousWallPoint(lWallAnalitic[p], j, ref previousForward,
                                ref previousBackward);

                            lWallAnalitic[p].lWall[j].SetEarthLine(
                                doc,
                                directionEarthVector.ForwardDirection * thicknessLeft,
                                preBoundingBoxCollection,
                                true,
                                ref checkPreviousElements,
                                previousForward,
                                view3D,
                                cll,
                                visibilitySettingsBySurfaceType);

                            lWallAnalitic[p].lWall[j].SetEarthLine(
                                doc,
                                directionEarthVector.BackwardDirection * thicknessRight,
                                preBoundingBoxCollection,
                                false,
                                ref checkPreviousElements,
                                previousBackward,
                                view3D,
                                cll,
                                visibilitySettingsBySurfaceType);
                        }
                        catch (Exception ex) when (bExceptionSet)
                        {
                            ex.Message.ToString();
                        }
                    }
                }

                formProgress = prjUEMain.SetProgressBar(formProgress, 4);
                if (prjUEMain.FunctionResult == Result.Cancelled)
                {
                    return Result.Cancelled;
                }

                try
                {
                    if (prjUEMain.FunctionResult == Result.Cancelled)
                    {
                        return Result.Cancelled;
                    }

                    // For the previous-phase option, the 3D view is set temporarily to the last
                    // phase before the current one and regenerated. SetEarthExistingLine then sees
                    // the earlier state of the model. The finally block restores the saved phase
                    // even if a wall throws.
                    if (checkPreviousPhase)
                    {
                        currentPhaseId =
                            ((Element)view3D).get_Parameter(BuiltInParameter.VIEW_PHASE).AsElementId();
                        List<ElementId> lphsOld = clPhases.listOfPhasesIdBeforeCurrentPhase(doc);

                        if (lphsOld.Count > 0)
                        {
                            ((Element)view3D)
                                .get_Parameter(BuiltInParameter.VIEW_PHASE)
                                .Set(lphsOld[lphsOld.Count - 1]);
                            doc.Regenerate();
                        }
                    }

                    for (int j = 0; j <= lWallAnalitic[p].lWall.Count - 1; j++)
                    {
                        if (prjUEMain.FunctionResult == Result.Cancelled)
                        {
                            return Result.Cancelled;
                        }

                        if (!lWallAnalitic[p].lWall[j].isTorc)
                        {
                            lWallAnalitic[p].lWall[j].SetEarthExistingLine(doc, toDelete, view3D, cll,
                                checkPreviousPhase);
                        }
                    }
                }
                catch (Exception ex) when (bExceptionSet)
                {
                    ex.ToString();
                }
                finally
                {
                    try
                    {
                        if (!Information.IsNothing(currentPhaseId))
                        {
                            ((Element)view3D).get_Parameter(BuiltInParameter.VIEW_PHASE)
                                .Set(currentPhaseId);
                            doc.Regenerate();
                        }
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        ex.ToString();
                        ProjectData.ClearProjectError();
                    }
                }

                formProgress = prjUEMain.SetMaximumProgressBar(formProgress);
                for (int j = 0; j <= lWallAnalitic[p].lWall.Count - 1; j++)
                {
                    if (prjUEMain.FunctionResult == Result.Cancelled)
                    {
                        return Result.Cancelled;
                    }

                    // Removes duplicate forward curves, then moves all three earth lists by the
                    // model's transfMove. From here on, the earth curves lie in the same placement
                    // as the drawn walls.
                    lWallAnalitic[p].lWall[j].DistinctForwardEarth();
                    lWallAnalitic[p].lWall[j].ForwardEarth = lWallAnalitic[p].lWall[j].ForwardEarth
                        .Select(f => f.CreateTransformed(lWallAnalitic[p].transfMove)).ToList();
                    lWallAnalitic[p].lWall[j].BackwardEarth = lWallAnalitic[p].lWall[j].BackwardEarth
                        .Select(f => f.CreateTransformed(lWallAnalitic[p].transfMove)).ToList();
                    lWallAnalitic[p].lWall[j].ExistingEarth = lWallAnalitic[p].lWall[j].ExistingEarth
                        .Select(f => f.CreateTransformed(lWallAnalitic[p].transfMove)).ToList();
                }

                for (int b = 0; b <= lWallAnalitic[p].lWall.Count - 1; b++)
                {
                    if (!lWallAnalitic[p].lWall[b].isTorc)
                    {
                        // A single wall without a complete front line clears this flag. It is
                        // reported only when regions are cut by the front line.
                        if (!lWallAnalitic[p].lWall[b].SetFrontEarthAllRight())
                        {
                            allFrontLinesAreFound = false;
                        }
                    }

                    if (prjUEMain.FunctionResult == Result.Cancelled)
                    {
                        return Result.Cancelled;
                    }
                }

                // Only interior walls are visited, from index 1 to Count - 2, so each one has a
                // neighbour on both sides. With three walls, only wall 1 is checked.
                for (int b = 1; b <= lWallAnalitic[p].lWall.Count - 2; b++)
                {
                    if (prjUEMain.FunctionResult == Result.Cancelled)
                    {
                        return Result.Cancelled;
                    }

                    if (lWallAnalitic[p].lWall[b].isTorc)
                    {
                        if (lWallAnalitic[p].lWall[b - 1].ForwardEarth.Count > 0)
                        {
                            if (lWallAnalitic[p].lWall[b + 1].ForwardEarth.Count > 0)
                            {
                                XYZ p1 = lWallAnalitic[p].lWall[b - 1].ForwardEarth[lWallAnalitic[p].lWall[b - 1].ForwardEarth.Count - 1].GetEndPoint(1);
                                XYZ p2 = lWallAnalitic[p].lWall[b + 1].ForwardEarth[0].GetEndPoint(0);
                                Line newLine = Line.CreateBound(p1, p2);
                                // A torc wall gets a forward bridge from the end of the previous
                                // wall's last curve to the start of the next wall's first curve,
                                // but only when both neighbours have complete front lines. The
                                // torc wall is then itself marked complete.
                                if (lWallAnalitic[p].lWall[b - 1].isFrontEarthAllRight && lWallAnalitic[p].lWall[b + 1].isFrontEarthAllRight)
                                {
                                    lWallAnalitic[p].lWall[b].ForwardEarth.Add(newLine);
                                    lWallAnalitic[p].lWall[b].isFrontEarthAllRight = true;
                                }
                            }
                        }

                        // The backward bridge has no completeness condition. The new line is
                        // appended to the list of the wall before the torc wall.
                        if (lWallAnalitic[p].lWall[b - 1].BackwardEarth.Count > 0)
                        {
                            if (lWallAnalitic[p].lWall[b + 1].BackwardEarth.Count > 0)
                            {
                                XYZ p1 = lWallAnalitic[p].lWall[b - 1].BackwardEarth[lWallAnalitic[p].lWall[b - 1].BackwardEarth.Count - 1].GetEndPoint(1);
                                XYZ p2 = lWallAnalitic[p].lWall[b + 1].BackwardEarth[0].GetEndPoint(0);
                                Line newLine = Line.CreateBound(p1, p2);
                                lWallAnalitic[p].lWall[b - 1].BackwardEarth.Add(newLine);
                            }
                        }
                    }
                }

                if (prjUEMain.FunctionResult == Result.Cancelled)
                {
                    return Result.Cancelled;
                }

                // A property cannot be passed by ref in C#, so the progress bar goes through a
                // local and is written back after RailingInitialization. Any railing warnings are
                // collected in wList.
                ProgressBar prbRailing = formProgress.prbRailing;
                lWallAnalitic[p].RailingInitialization(ref prbRailing,
                    checkRailingOnOffset, ref wList, view3D);
                formProgress.prbRailing = prbRailing;

                for (int i = 0; i <= lWallAnalitic[p].lWall.Count - 1; i++)
                {
                    lWallAnalitic[p].lWall[i].DistinctForwardEarth();
                    if (prjUEMain.FunctionResult == Result.Cancelled)
                    {
                        return Result.Cancelled;
                    }
                }

                // All forward curves of the model are gathered into the model's Earth list. Each
                // wall then gets that same List instance, so every region is cut by the whole
                // front line, not only its own.
                if (cutWallRegionByFrontLine)
                {
                    for (int i = 0; i <= lWallAnalitic[p].lWall.Count - 1; i++)
                    {
                        lWallAnalitic[p].Earth.AddRange(lWallAnalitic[p].lWall[i].ForwardEarth);
                        if (prjUEMain.FunctionResult == Result.Cancelled)
                        {
                            return Result.Cancelled;
                        }
                    }

                    for (int i = 0; i <= lWallAnalitic[p].lWall.Count - 1; i++)
                    {
                        lWallAnalitic[p].lWall[i].Earth = lWallAnalitic[p].Earth;
                        if (prjUEMain.FunctionResult == Result.Cancelled)
                        {
                            return Result.Cancelled;
                        }
                    }
                }

                if (joinRegions)
                {
                    // For each wall i, kk moves to the next wall up to Count - 2 that still draws
                    // a region. If there is none, kk stops at Count - 1. For example, with four
                    // walls and neither 1 nor 2 drawing, wall 0 pairs with wall 3.
                    for (int i = 0; i <= lWallAnalitic[p].lWall.Count - 2; i++)
                    {
                        if (prjUEMain.FunctionResult == Result.Cancelled)
                        {
                            return Result.Cancelled;
                        }

                        int kk = i + 1;
                        for (; kk <= lWallAnalitic[p].lWall.Count - 2; kk++)
                        {
                            if (lWallAnalitic[p].lWall[kk].isRegionDraw)
                            {
                                break;
                            }
                        }

                        // Regions merge only when neither wall has a warning, the pattern names
                        // match exactly, both have the same front-line completeness, and there is
                        // no vertical gap in either direction. The merged outline, openings and
                        // paints move to kk and wall i stops drawing. Runs of matching walls
                        // therefore collapse into the last one.
                        if (!lWallAnalitic[p].lWall[i].isWarning & !lWallAnalitic[p].lWall[kk].isWarning)
                            if (Operators.CompareString(lWallAnalitic[p].lWall[i].patternName,
                                    lWallAnalitic[p].lWall[kk].patternName, false) == 0)
                                if (lWallAnalitic[p].lWall[i].isFrontEarthAllRight ==
                                    lWallAnalitic[p].lWall[kk].isFrontEarthAllRight)
                                    if (!mGeometricG.IsVerticalGap(lWallAnalitic[p].lWall[i].BaseFrame,
                                            lWallAnalitic[p].lWall[kk].BaseFrame))
                                        if (!mGeometricG.IsVerticalGap(lWallAnalitic[p].lWall[kk].BaseFrame,
                                                lWallAnalitic[p].lWall[i].BaseFrame))
                                        {
                                            CurveLoop cl1 =
                                                mFunction.ListOfCurvToCurveLoop(lWallAnalitic[p].lWall[i].BaseFrame);
                                            CurveLoop cl2 =
                                                mFunction.ListOfCurvToCurveLoop(lWallAnalitic[p].lWall[kk].BaseFrame);
                                            try
                                            {
                                                // If JoinCurveLoop throws, the exception is
                                                // swallowed and both walls keep their own regions.
                                                lWallAnalitic[p].lWall[kk].BaseFrame =
                                                    clCurveLoop.JoinCurveLoop(doc, cl1, cl2).ToList();
                                                if (lWallAnalitic[p].lWall[i].OpeningFrames.Count > 0)
                                                {
                                                    lWallAnalitic[p].lWall[kk].OpeningFrames
                                                        .AddRange(lWallAnalitic[p].lWall[i].OpeningFrames);
                                                }

                                                if (lWallAnalitic[p].lWall[i].PaintFrames.Count > 0)
                                                {
                                                    lWallAnalitic[p].lWall[kk].PaintFrames
                                                        .AddRange(lWallAnalitic[p].lWall[i].PaintFrames);
                                                }

                                                lWallAnalitic[p].lWall[i].isRegionDraw = false;
                                            }
                                            catch (Exception ex)
                                            {
                                                ProjectData.SetProjectError(ex);
                                                ex.ToString();
                                                ProjectData.ClearProjectError();
                                            }
                                        }
                    }
                }


                // The calculation transaction is committed before drawing. Wall regions are drawn
                // afterwards, and each wall's foundation and railings get their own short Draw
                // transaction.
                trCutTmp.Commit();
                lWallAnalitic[p].GridInitialization();
                formProgress.prbDraw.Minimum = 0.0;
                formProgress.prbDraw.Value = 0.0;
                formProgress.prbDraw.Maximum = lWallAnalitic[p].lWall.Count;

                for (int i = 0; i <= lWallAnalitic[p].lWall.Count - 1; i++)
                {
                    formProgress.prbDraw.Value += 1.0;
                    // DoEvents lets the progress form repaint between walls while Execute holds
                    // the thread.
                    System.Windows.Forms.Application.DoEvents();

                    try
                    {
                        // Only walls still marked isRegionDraw after joining produce regions. A
                        // failure on one wall is skipped when bExceptionSet is true, and drawing
                        // moves on to the next wall.
                        if (lWallAnalitic[p].lWall[i].isRegionDraw)
                        {
                            listOfNewFr.AddRange(lWallAnalitic[p].lWall[i].Draw2DWall(viewSection, lWallAnalitic[p], Convert.ToInt32(app.VersionNumber), cutWallRegionByFrontLine, failOpt));
                            FenriTro.Refactoring.UIRevit.ZoomToFit.Run(doc, uidoc);
                        }
                    }
                    catch (Exception ex) when (bExceptionSet)
                    {
                        ex.ToString();
                    }

                    using Transaction tr = new Transaction(doc, "Draw");

                    tr.SetFailureHandlingOptions(failOpt);

                    tr.Start();

                    if (!Information.IsNothing(lWallAnalitic[p].lWall[i].foundation))
                    {
                        ElementId foundationId = lWallAnalitic[p].lWall[i].foundation.Draw(uidoc, failOpt, viewSection, lWallAnalitic[p].isXYChange);
                        if (foundationId != ElementId.InvalidElementId)
                        {
                            listOfNewFr.Add(foundationId);
                        }
                    }

                    if (!Information.IsNothing(lWallAnalitic[p].lWall[i].lRailing))
                    {
                        foreach (clRailing cRailing in lWallAnalitic[p].lWall[i].lRailing)
                        {
                            if (prjUEMain.FunctionResult == Result.Cancelled)
                            {
                                // The inner transaction is rolled back before returning, so no
                                // half-drawn railing set is committed.
                                tr.RollBack();
                                return Result.Cancelled;
                            }

                            // Each stored railing id is expected to resolve to a Railing. Its
                            // drawn elements join listOfNewFr, so dimensions can find them later.
                            Railing railing = (Railing)doc.GetElement(cRailing.id);
                            double railingTopZ = railing.get_BoundingBox(view).Max.Z;
                            double railingBottomZ = railing.get_BoundingBox(view).Min.Z;
                            listOfNewFr.AddRange(
                                cRailing.drawRailing(doc, viewSection, lWallAnalitic[p].isXYChange,
                                    lWallAnalitic[p].lWall[i].pStartXRailing, Convert.ToInt32(app.VersionNumber),
                                    railing.Name));
                        }
                    }


                    tr.Commit();

                    if (prjUEMain.FunctionResult == Result.Cancelled)
                    {
                        return Result.Cancelled;
                    }
                }

                //прорисовка грунта

                List<Curve> meForward = new List<Curve>();
                // The forward, backward and existing earth curves of all walls are concatenated in
                // wall order. DrawEarth draws each as one continuous set and reports new and
                // deleted ids by reference.
                List<Curve> meBackward = new List<Curve>();
                List<Curve> meExist = new List<Curve>();
                for (int i = 0; i <= lWallAnalitic[p].lWall.Count - 1; i++)
                {
                    if (prjUEMain.FunctionResult == Result.Cancelled)
                    {
                        return Result.Cancelled;
                    }

                    meForward.AddRange(lWallAnalitic[p].lWall[i].ForwardEarth);
                    meBackward.AddRange(lWallAnalitic[p].lWall[i].BackwardEarth);
                    meExist.AddRange(lWallAnalitic[p].lWall[i].ExistingEarth);
                }

                Transaction tr2 = new Transaction(doc, "Draw Earth");

                tr2.SetFailureHandlingOptions(failOpt);

                tr2.Start();
                lWallAnalitic[p].DrawEarth(viewSection,
                    lWallAnalitic[p].isXYChange,
                    bExceptionSet,
                    meForward,
                    meBackward,
                    meExist, ref listOfNewFe, ref listOfNewFh, ref deleted);
                FenriTro.Refactoring.UIRevit.ZoomToFit.Run(doc, uidoc);
                tr2.Commit();

                formProgress.prbDraw.Value = formProgress.prbDraw.Maximum;
                System.Windows.Forms.Application.DoEvents();
                formProgress.prbDraw.UpdateLayout();
                formProgress.Close();

                // The vertical extent starts from the first wall, which must not be null. It grows
                // to cover every wall and railing in the view, and this span sets how tall the
                // grid lines are drawn.
                double ukUpper = lWallAnalitic[p].lWall[0].WW.get_BoundingBox(view).Max.Z;
                double ukLower = lWallAnalitic[p].lWall[0].WW.get_BoundingBox(view).Min.Z;

                for (int i = 0; i <= lWallAnalitic[p].lWall.Count - 1; i++)
                {
                    if (prjUEMain.FunctionResult == Result.Cancelled)
                    {
                        return Result.Cancelled;
                    }

                    Wall W = lWallAnalitic[p].lWall[i].WW;

                    if (!Information.IsNothing(W))
                    {
                        double z1 = W.get_BoundingBox(view).Max.Z;
                        double z2 = W.get_BoundingBox(view).Min.Z;
                        ukUpper = Math.Max(ukUpper, z1);
                        ukLower = Math.Min(ukLower, z2);
                        for (int kkr = 0; kkr <= lWallAnalitic[p].lWall[i].lRailing.Count - 1; kkr++)
                        {
                            Railing rail =
                                (Railing)doc.GetElement(lWallAnalitic[p].lWall[i].lRailing[kkr].id);
                            double rz1 = rail.get_BoundingBox(view).Max.Z;
                            double rz2 = rail.get_BoundingBox(view).Min.Z;
                            ukUpper = Math.Max(ukUpper, rz1);
                            ukLower = Math.Min(ukLower, rz2);
                            FenriTro.Refactoring.UIRevit.ZoomToFit.Run(doc, uidoc);
                        }
                    }
                }
                // gridsIds accumulates across walls. Each DrawGrid call sees the grids already
                // drawn for earlier walls.
                List<ElementId> gridsIds = new List<ElementId>();
                for (int i = 0; i <= lWallAnalitic[p].lWall.Count - 1; i++)
                {
                    if (prjUEMain.FunctionResult == Result.Cancelled)
                    {
                        return Result.Cancelled;
                    }

                    lWallAnalitic[p].lWall[i].DrawGrid(viewSection, uiapp, lWallAnalitic[p].isXYChange, ukUpper,
                        ukLower, gridsIds);
                    gridsIds
                        .AddRange(lWallAnalitic[p].lWall[i].lGrid.Select(f => f.Id).ToList());
                    FenriTro.Refactoring.UIRevit.ZoomToFit.Run(doc, uidoc);
                }

                // Saved dimensions and tags are rebuilt only when new regions exist. The data is
                // first remapped onto the new and deleted element ids, then recreated in one
                // transaction.
                if (listOfNewFr.Any())
                {
                    if (dimensionsDataUpdate.Any())
                    {
                        DimensionManager.ApplyNewPoolOfElementsToDimensionsReferences(dimensionsDataUpdate, listOfNewFr,
                            listOfNewFe,
                            listOfNewFh, deleted);

                        List<ElementId> actualIdOfDimensions = new List<ElementId>();

                        using (Transaction transaction = new Transaction(doc))
                        {
                            transaction.Start("RecreateFilledRegionsDimensions");
                            actualIdOfDimensions.AddRange(DimensionManager.CreateDimensionsForFilledRegionsOrCurvesIfPossibleOrReturnIds(doc, listOfNewFr, dimensionsDataUpdate));
                            transaction.Commit();
                        }
                    }
                }


                // The elevation scale is drawn only when it is enabled and the step is positive. A
                // step of 0 skips it even when enabled.
                if (showElevationScale & elevationScaleStep > 0)
                {
                    EnvBoundingBox boundingBoxByView = new EnvBoundingBox(doc, viewSection);
                    prjUEMain.DrawElevationScale(doc, viewSection, boundingBoxByView, elevationScaleStep,
                        baseLevelForElevationScaleId, elevationScaleLineStyle, elevationScaleSpotElevationType,
                        showElevationScaleLeftSpotElevation,
                        showElevationScaleRightSpotElevation);
                }

                FenriTro.Refactoring.UIRevit.ZoomToFit.Run(doc, uidoc);
            }

            // The settings are saved with this view and the location spline built from the new
            // geometry. A later update can then find the same walls again.
            ViewModelManager.MainViewModel.ElevationView = new EnvViewForUpdate() { Id = viewSection.Id, Name = viewSection.Name };

            ViewModelManager.MainViewModel.StorageData(
                view3D,
                (List<XYZ>)analyticModelBaseLocationCurve.BaseLocationSpline.ControlPoints,
                analyticModelBaseLocationCurve.ElevationDiff,
                analyticModelBaseLocationCurve.VectorForSideDetection);

            // The missing-front-line notice is posted only when regions are cut by the front line,
            // because only then does a gap change the result.
            if (cutWallRegionByFrontLine)
            {
                if (!allFrontLinesAreFound)
                {
                    clCutByFrontlineMessage.Post(doc);
                }
            }

            // Assimilate merges every inner transaction into one undo step. The messages below are
            // shown after the changes are kept.
            tg.Assimilate();
            if (wList.Count > 0)
            {
                string mlt = MultiLangController.GetStringValueByVariableName("msgCheckPairsText") + "\r\n";
                for (int i = 0; i <= wList.Count - 1; i++)
                {
                    // One line per railing warning pair. For example, par1 "A" and par2 "B" give
                    // "(A ,B)".
                    mlt = mlt + "(" + wList[i].par1 + " ," + wList[i].par2 + ")" + "\r\n";
                }

                MessageBox.Show(mlt, MultiLangController.GetStringValueByVariableName("taskDialogWarning"));
            }

            if (isTextBehind)
            {
                MessageBox.Show(MultiLangController.GetStringValueByVariableName("textBehindSomeWallFacesText"),MultiLangController.GetStringValueByVariableName("msgCaptionMessage"));
            }

            Autodesk.Revit.UI.TaskDialog.Show(MultiLangController.GetStringValueByVariableName("msgCompleted"), MultiLangController.GetStringValueByVariableName("msgWallLayoutUpdated"));
            return Result.Succeeded;
        }
        else
        {
            return Result.Cancelled;
        }
    }

    /// <summary>
    /// Walks the list in place and keeps the first entry for each id. Removal does not advance i,
    /// so the next item is checked at the same index. Items that are neither EnvTag nor
    /// EnvDimension share InvalidElementId, so only the first of those survives. For example, tag
    /// 5, dimension 7, tag 5 leaves tag 5 and dimension 7.
    /// </summary>
    internal void RemoveDuplicates(ref List<object> list)
    {
        HashSet<ElementId> ids = new HashSet<ElementId>();
        int i = 0;
        while (i < list.Count)
        {
            ElementId id = ElementId.InvalidElementId;
            if (list[i] is EnvTag tag) id = tag.Id;
            if (list[i] is EnvDimension dimension) id = dimension.Id;
            if (ids.Contains(id))
            {
                list.RemoveAt(i);
                continue;
            }
            ids.Add(id);
            i++;
        }
    }

    /// <summary>
    /// Enables the command only when the active graphical view's runtime type is exactly
    /// ViewSection and its ViewType is Elevation. A missing document or view gives null, which
    /// fails the type test before ViewType is read. Any exception also returns false.
    /// </summary>
    public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
    {
        try
        {
            UIDocument uiDoc = applicationData?.ActiveUIDocument;
            View? view = uiDoc?.ActiveGraphicalView;

            return view?.GetType() == typeof(ViewSection) && view.ViewType == ViewType.Elevation;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
