/*
 * Draws the unfolded elevation of a chain of picked walls into a new section view, with ground
 * lines, foundations, railings, grids and an optional elevation scale. Execute first runs a pick
 * loop driven by the settings window's view model and reads the chosen options. It then refuses
 * tapered or slanted walls and groups the walls into analytic models. For each model it gathers
 * the surface elements to analyse from the document and from links, finds proposed and existing
 * earth lines, joins regions and draws everything. All edits sit inside one transaction group that
 * is assimilated at the end. The static FunctionResult is polled between steps so a cancel can
 * stop the run at the next check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using WizardPickObjects;
using Architecture = Autodesk.Revit.DB.Architecture;
using Railing = Autodesk.Revit.DB.Architecture.Railing;
using FenriTro.Refactoring.Points;
using System.Windows.Controls;
using FenriTro.Refactoring.Links;
using static FenriTro.Refactoring.UESettings;
using Autodesk.Revit.UI.Selection;
using CheckMulti;
using CrossSection;
using FenriTro.Refactoring.Entities;
using FenriTro.Refactoring.SmallFunction;
using VALRARO.Command;
using VALRARO.MVVM.Entities;
using VALRARO.MVVM.VM;
using WizardPickObjects.MultiPickObject;
using MessageBox = System.Windows.Forms.MessageBox;

namespace prjUE
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public partial class prjUEMain : IExternalCommand, IExternalCommandAvailability
    {
        #region параметры Main

        List<ElementId> TempElements;
        /// <summary>
        /// Static, so it is shared by every instance and keeps its value between runs in the same
        /// session. Execute only reads it: after each step and inside each loop, a value of
        /// Cancelled makes Execute return Result.Cancelled at once.
        /// </summary>
        internal static Result FunctionResult = Result.Succeeded;

        #endregion
        /// <summary>
        /// Конструктор
        /// </summary>
        public prjUEMain()
        {
            TempElements = new List<ElementId>();
        }

        #region Main
        /// <summary>
        /// The wall layout: after the licence check, the settings window opens (modeless) while the walls
        /// and then a face of one of them are picked; applied, the walls' unfolded elevation is drawn in a
        /// new elevation view, as the update command redraws it, and the settings are stored on that view.
        /// </summary>
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            var clCheck = new clCheck(revit.Application, System.Reflection.Assembly.GetExecutingAssembly().Location);
            UIApplication uiapp = revit.Application;
            // Called before any iCurve is built; mGeometricG.NiC and new iCurve are used later
            // when gaps between the combined curves are bridged.
            iCurve.Init(uiapp);
            Autodesk.Revit.ApplicationServices.Application app = uiapp.Application;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            var isTextBehind = false;
            Document doc = uidoc.Document;
            // Default for the tolerance passed to GetWallLists and InitLOAM. It is replaced once
            // at least one Wall has been collected.
            double ddz = 1.51;

            // Any other kind of active view ends the command before anything is changed. The bound
            // view3D is used later for visibility queries, link lookup, phase switching and the
            // final StorageData call.
            if (!(doc.ActiveView is View3D view3D))
            {
                MessageBox.Show(MultiLangController.GetStringValueByVariableName("msgSelect3DviewText"),
                    MultiLangController.GetStringValueByVariableName("msgCaptionMessage"));
                return Result.Cancelled;
            }

            List<clAnaliticModel> lWallAnalitic = new List<clAnaliticModel>();
            List<Curve> lForwardEarth = new List<Curve>();
            List<ElementId> listOfNewFr = new List<ElementId>();
            List<ElementId> listOfNewFe = new List<ElementId>();
            List<ElementId> listOfNewFh = new List<ElementId>();
            List<ElementId> deleted = new List<ElementId>();
            // Used as the folder argument for clReestrParam.GetValue and for ShowForm; the same
            // path is read for both the exception flag and the progress-window flag.
            string keyRDP = "SOFTWARE\\IT\\ABT\\";

            clShow clShow = new clShow(uiapp, uidoc, ApplicationSettings.LibraryFileName);
            clShow.CreateAndSetupWindow();
            // While the window is open the walls are picked, then a face of one of them (the window's
            // button switches between the two); each ended pick starts again until the window is
            // applied or closed.
            ViewModelManager.SetPickMode(true);
            // Both lists live outside the loop and are handed to Start, so each new round begins
            // with what was already picked. Each round's result replaces the list.
            List<Reference> pickedWalls = new List<Reference>();
            List<Reference> pickedFaces = new List<Reference>();
            WallFaceFilter wallFaceFilter = new WallFaceFilter(doc);
            while (!ViewModelManager.GetApply() && !ViewModelManager.GetCloseButton())
            {
                bool pickWalls = ViewModelManager.GetPickMode();
                // Face picking is limited to walls that are already in the wall selection.
                // Distinct is needed because one wall can appear in several references.
                wallFaceFilter.SelectedWallsIds = pickedWalls.Select(r => r.ElementId).Distinct().ToList();
                ISelectionFilter filter = pickWalls ? new WallSelectionFilter() : wallFaceFilter;
                PickProcessorOptions options = new PickProcessorOptions
                {
                    ObjectType = pickWalls ? Autodesk.Revit.UI.Selection.ObjectType.Element : Autodesk.Revit.UI.Selection.ObjectType.Face,
                    PickObjectSelectionFilter = filter,
                    RectangleSelectionFilter = filter,
                    PromptPickObject = MultiLangController.GetStringValueByVariableName(pickWalls ? "pickObjectSelectWalls" : "msgClickToFaceOfSelectedWallsText"),
                    PromptPickRectangle = MultiLangController.GetStringValueByVariableName(pickWalls ? "msgSelectWallsText" : "msgClickToFaceOfSelectedWallsText"),
                    CloseAfterPickObjectSelection = PickProcessorOptions.ActionAfterSelection.StayActive,
                    CloseAfterRectangleSelection = PickProcessorOptions.ActionAfterSelection.StayActive
                };
                PickProcessor pickProcessor = new PickProcessor(doc, options, WizardPickObjects.MultiPickObject.Entities.SelectionMode.Multiple);
                if (pickWalls)
                {
                    // Each change of the wall selection pushes the new reference count to the
                    // window through OnSelectionChanged.
                    pickProcessor.SelectionChanged += OnSelectionChanged;
                    pickProcessor.Start(pickedWalls);
                    pickedWalls = pickProcessor.GetSelectedElements();
                }
                else
                {
                    pickProcessor.Start(pickedFaces);
                    pickedFaces = pickProcessor.GetSelectedElements();
                }
                // The window's OK is enabled only while there is at least one wall and at least
                // one face. Emptying either list disables it again at the end of the next round.
                ViewModelManager.SetOkEnabled(pickedWalls.Any() && pickedFaces.Any());
            }
            // Closing the window without applying cancels before any transaction has started, so
            // the document is unchanged.
            if (!ViewModelManager.GetApply())
                return Result.Cancelled;
            if (!pickedFaces.Any())
            {
                MessageBox.Show(MultiLangController.GetStringValueByVariableName("msgNoneSelectedFacesText"),
                    MultiLangController.GetStringValueByVariableName("msgCaptionMessage"));
                return Result.Cancelled;
            }
            // Only the first picked face is used; any further faces in the list are ignored.
            Reference firstWallReference = pickedFaces.First();
            List<ElementId> wallsId = pickedWalls.Select(r => r.ElementId).Distinct().ToList();

            using TransactionGroup tg = new(doc);
            // The group is then started with the localised command name; every later transaction
            // in Execute runs inside it.
            tg.IsFailureHandlingForcedModal = false;
            tg.Start(MultiLangController.GetStringValueByVariableName("windowWallLayout"));

            // Created once and started again for each analytic model; it is committed before that
            // model's drawing starts. The same failOpt, with WarningSwallower as preprocessor, is
            // handed to the Draw and Draw Earth transactions and to Draw2DWall.
            Transaction trCutTmp = new(doc, "Unfolded Edit");
            FailureHandlingOptions failOpt = trCutTmp.GetFailureHandlingOptions();
            failOpt.SetFailuresPreprocessor(new WarningSwallower());
            trCutTmp.SetFailureHandlingOptions(failOpt);

            string keyRcp = keyRDP;
            double thicknessLeft = ViewModelManager.MainViewModel.DistanceToFrontLineInternal;
            double thicknessRight = ViewModelManager.MainViewModel.DistanceToBackLineInternal;
            bool cutWallRegionByFrontLine = ViewModelManager.MainViewModel.CutWallRegionByFrontLine;
            // True when the stored value is "1", which is also the default when nothing is stored.
            // The flag is used as the exception filter on several catch blocks: when it is true
            // those exceptions are dropped and the work goes on, and when it is false they leave
            // Execute.
            bool bExceptionSet = Conversions.ToBoolean(Interaction.IIf(Operators.CompareString(clReestrParam.GetValue("bExceptionSet", keyRcp, "1"), "1", false) == 0, true, false));

            // The seven category switches from the window decide which surface categories every
            // collector below queries, in this document and in links.
            VisibilitySettingsBySurfaceType visibilitySettingsBySurfaceType = new VisibilitySettingsBySurfaceType(
                ViewModelManager.MainViewModel.AdjacentCategoryToposurface,
                ViewModelManager.MainViewModel.AdjacentCategoryToposolid,
                ViewModelManager.MainViewModel.AdjacentCategoryFloor,
                ViewModelManager.MainViewModel.AdjacentCategoryRoof,
                ViewModelManager.MainViewModel.AdjacentCategoryStairsRamp,
                ViewModelManager.MainViewModel.AdjacentCategoryRoad,
                ViewModelManager.MainViewModel.AdjacentCategoryHardscape);

            bool joinRegions = ViewModelManager.MainViewModel.JoinWallRegions;
            bool checkPreviousPhase = ViewModelManager.MainViewModel.AlwaysShowThePreviousPhase;

            double maxDistance = Math.Max(thicknessLeft, thicknessRight);

            bool showElevationScale = ViewModelManager.MainViewModel.ShowVerticalScale;
            string baseLevelForElevationScaleId = ViewModelManager.MainViewModel.VerticalScaleSelectedElevationBase.Id;
            double elevationScaleStep = ViewModelManager.MainViewModel.VerticalScaleStepInternal;
            bool showElevationScaleRightSpotElevation = ViewModelManager.MainViewModel.VerticalScaleRightSpotElevation;
            bool showElevationScaleLeftSpotElevation = ViewModelManager.MainViewModel.VerticalScaleLeftSpotElevation;
            ElementId elevationScaleLineStyle = ViewModelManager.MainViewModel.VerticalScaleSelectedLineStyle.Id;
            ElementId elevationScaleSpotElevationType = ViewModelManager.MainViewModel.VerticalScaleSelectedSpotElevationType.Id;
            bool isAnalyzeAdjacentSurfacesFromLinks = ViewModelManager.MainViewModel.AnalyzeAdjacentSurfacesFromLinks;

            // IsNumeric guards the Convert call. The tapered-wall refusal is only checked when the
            // version number is 2022 or higher.
            if (Versioned.IsNumeric(uiapp.Application.VersionNumber) &&
                Convert.ToInt32(uiapp.Application.VersionNumber) >= 2022)
            {
                for (int i = 0; i <= wallsId.Count - 1; i++)
                {
                    // The first tapered wall found rolls back the empty group and cancels the
                    // whole command.
                    if (ClCrossSection.IsTapered(doc, wallsId[i]))
                    {
                        TaskDialog.Show(MultiLangController.GetStringValueByVariableName("msgCaptionMessage"), MultiLangController.GetStringValueByVariableName("msgDoesNotWorkWithTaperedText"));
                        tg.RollBack();
                        return Result.Cancelled;
                    }
                }
            }

            List<clWallAnaliticModel> lwam = new List<clWallAnaliticModel>();
            List<Wall> lWall = new List<Wall>();

            // The method takes the ids by reference as an ICollection and may replace it. The cast
            // back on the next line assumes that it still holds a List<ElementId>; any other
            // collection type would throw InvalidCastException.
            ICollection<ElementId> wallsCollection = wallsId;
            ExtractStackedMemberidsInsteadStackedWall(doc, ref wallsCollection, ref lwam);
            wallsId = (List<ElementId>)wallsCollection;
            for (int i = 0; i <= wallsId.Count - 1; i++)
            {
                Element ddr = doc.GetElement(wallsId[i]);
                // Exact runtime-type comparison: any element in the list whose type is not exactly
                // Wall is skipped silently, without a message.
                if (ddr.GetType() == typeof(Autodesk.Revit.DB.Wall))
                {
                    Wall w = (Wall)doc.GetElement(wallsId[i]);
                    if (Versioned.IsNumeric(revit.Application.Application.VersionNumber) &&
                        Convert.ToInt32(revit.Application.Application.VersionNumber) >= 2021)
                    {
                        // From version 2021 on, a wall with a cross section rolls the group back
                        // and cancels, like the tapered check.
                        if (ClCrossSection.HasCrossSection(doc, wallsId[i]))
                        {
                            TaskDialog.Show(MultiLangController.GetStringValueByVariableName("msgCaptionMessage"),
                                MultiLangController.GetStringValueByVariableName("msgDoesNotWorkWithSlantedText"));
                            tg.RollBack();
                            return Result.Cancelled;
                        }
                    }

                    lWall.Add(w);

                    // Each accepted wall is appended both to lWall and, through AddToWamp, to the
                    // analytic list lwam that GetWallLists reads next.
                    AddToWamp(doc, lwam, w);
                }
            }

            if (lWall.Count > 0)
            {
                // Half of the widest wall plus 0.01. Example: walls of width 0.8 and 1.0 give 1.0
                // / 2 + 0.01 = 0.51. If no Wall passed the type check, the default 1.51 stays.
                ddz = lWall.Max(f => f.Width) / 2 + 0.01;
            }

            List<List<clSection>>
                wallsize = null;

            // wallsize goes in as null and, like lwam, is passed by reference, so the call may set
            // both. The returned list of lists is then reshaped by ParseLoL and UNIONLOL, both of
            // which also take lwam by reference.
            List<List<clSection>> subWallList = mRecurs.GetWallLists(doc, ref lwam, ref wallsize, ddz);

            mGeometricG.ParseLoL(ref subWallList, ref lwam);
            mGeometricG.UNIONLOL(doc, ref subWallList, ref lwam);
            List<clOldFace> oldFace = new List<clOldFace>();
            clAnaliticModel analiticModel = null;
            // The picked walls' faces are painted with the selection colour while the layout is built.
            Material newMaterial;
            // The material is committed in its own transaction inside the group, so it exists
            // before InitLOAM paints the faces. RemoveOldFace and DeleteMaterial undo both near
            // the end of Execute.
            using (Transaction trMaterial = new Transaction(doc, "Create Material"))
            {
                trMaterial.Start();
                newMaterial = CreateMaterialForSelectingFace(doc, app.VersionNumber);
                trMaterial.Commit();
            }
            // Fills the by-reference outputs used later: lWallAnalitic, lForwardEarth,
            // analiticModel, oldFace and isTextBehind, which decides the final warning. trCutTmp
            // and the first picked face are handed in as well.
            InitLOAM(doc, uiapp, uidoc, ddz, ref isTextBehind, ref analiticModel,
                ref lWallAnalitic, ref lForwardEarth, trCutTmp, wallsId, lwam, lWall, subWallList, ref oldFace,
                firstWallReference, newMaterial);

            // Takes the model produced by InitLOAM by reference. Its isXYChange flag is read right
            // after and copied to every model before that model's processing starts.
            ViewSection viewSection = createElevationView(uidoc, doc, ref analiticModel);
            View view = viewSection;

            bool isXYChange = analiticModel.isXYChange;
            bool allFrontLinesAreFound = true;

            List<clWarningRailingTransfer> wList = new List<clWarningRailingTransfer>();

            double maxDistanceToGrid = 0;
            // Finds the widest WallWidth among the non-null walls of all models. LINQ Max throws
            // InvalidOperationException if a model has no non-null walls.
            for (int i = 0; i <= lWallAnalitic.Count - 1; i++)
            {
                double md = maxDistanceToGrid;
                maxDistanceToGrid = Math.Max(md,
                    lWallAnalitic[i].lWall
                        .Where(f => !Information.IsNothing(f)).Select(f => f.WallWidth)
                        .ToList().Max());
            }

            double space = 0.1;
            // Both offsets grow by half the widest wall plus a fixed 0.1. Example: a front
            // distance of 2.0 with a widest wall of 1.0 gives 2.0 + 0.5 + 0.1 = 2.6. maxDistance
            // is then recomputed from the widened values.
            thicknessRight = thicknessRight + maxDistanceToGrid / 2 + space;
            thicknessLeft = thicknessLeft + maxDistanceToGrid / 2 + space;
            maxDistance = Math.Max(thicknessLeft, thicknessRight);

            List<Curve> liner = new List<Curve>();
            try
            {
                // The combined curves are de-duplicated with CurveComparerRentaVex. Any gap over
                // 0.01 between one curve's end and the next curve's start is bridged by inserting
                // a straight line. The loop bound is re-read after each insert, and the inserted
                // line ends where the next curve starts, so that pair is not bridged twice.
                // Example: an end at (10,0,0) and a start at (10.5,0,0) are 0.5 apart, so a line
                // is inserted.
                liner = getSumCurves(lWallAnalitic, lForwardEarth);

                liner = liner.Distinct(new CurveComparerRentaVex()).ToList();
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
                // Any exception here is dropped. liner keeps what was assigned before the failure,
                // which is the empty list if getSumCurves itself threw.
                ex.ToString();
            }

            List<Curve> locationCurveBreaks = getSumOfWallLocationCurves(lWallAnalitic);
            List<Curve> centerLines = lWallAnalitic.SelectMany(x => x.lWall
                .Where(w => w.BaseFrame3D != null)
                .SelectMany(w => w.BaseFrame3D)).ToList();
            // Built from the location-curve breaks, the joined curve chain and the walls' 3D
            // centre lines. Its spline control points, ElevationDiff and VectorForSideDetection
            // are what StorageData receives at the end.
            BaseLocationCurve analyticModelBaseLocationCurve = new BaseLocationCurve(doc, locationCurveBreaks, liner,
                centerLines);

            for (int i = 0; i <= lWallAnalitic.Count - 1; i++)
            {
                analiticModel = lWallAnalitic[i];
                // Each model is shifted against the same joined chain and widest-wall width. The
                // loop variable reuses analiticModel, which afterwards refers to the last model.
                analiticModel.Shift(liner, maxDistanceToGrid);
            }

            // Takes the model list by reference. The isTorc entries tested further down are
            // skipped when earth lines are searched, and some of their lines are later filled in
            // from their neighbours.
            CreateTorcWallBetweenAM(doc, revit.Application, ref lWallAnalitic);

            // Returns an empty list unless link analysis is switched on, in which case only links
            // whose bounding box overlaps the joined chain's points are kept.
            List<ElementsInLink> cll = GetRevitLinks(doc, liner, view3D, isAnalyzeAdjacentSurfacesFromLinks);

            if (cll.Any())
            {
                // When CheckLinksPhaseMapping returns false the user is asked. Cancel rolls
                // everything back. The first command link also rolls back, then selects the first
                // link and posts the element-type-properties command. Any other result continues
                // with the links as they are.
                bool boolCheckLinksPhase = LinksBL.CheckLinksPhaseMapping(doc, cll);
                if (!boolCheckLinksPhase)
                {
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

            // Stays null unless the previous-phase option switches the 3D view's phase; the
            // finally block restores the view only when it was captured.
            ElementId currentPhaseId = null;

            for (int p = 0; p <= lWallAnalitic.Count - 1; p++)
            {
                lWallAnalitic[p].isXYChange = isXYChange;
                // One temporary transaction per model covers the analysis steps up to the region
                // joining; it is committed before that model is drawn.
                trCutTmp.Start();
                bool checkRailingOnOffset = CheckRailingOnOffset(doc, wallsId);

                // A new progress window is made for each model and given the group, the
                // transaction and RollbackTransaction. Its first bar runs from 0 to 7; steps 1 to
                // 4 are set below and SetMaximumProgressBar then fills it.
                formProgressWPF formProgress = ShowForm(uiapp, tg, trCutTmp, keyRDP);
                ExtremumCoords extremumCoords = new ExtremumCoords();
                MinMaxXYWork(lWallAnalitic[p], maxDistance, ref extremumCoords);
                formProgress = SetProgressBar(formProgress, 1);
                if (FunctionResult == Result.Cancelled)
                {
                    return Result.Cancelled;
                }

                // Two id sets are built from the enabled categories: toDelete holds the elements
                // returned for phases before the current one, and preBoundingBoxCollection holds
                // those visible in the 3D view. With the previous-phase option, toDelete is
                // rebuilt by GetVisibleIdsFromPreviousPhase. Without it, toDelete keeps only ids
                // that are also visible.
                List<ElementId> toDelete = AddExistElements(doc, visibilitySettingsBySurfaceType);
                List<ElementId> preBoundingBoxCollection = GetVisibleElementIds(doc, visibilitySettingsBySurfaceType, view3D);
                if (cll.Any())
                {
                    // Fills LinkMembers of each kept link with the enabled categories from the
                    // linked document, read through the link's phase map.
                    GetExistsElementsInLink(doc, view3D, cll, visibilitySettingsBySurfaceType);
                }

                if (checkPreviousPhase)
                {
                    toDelete = GetVisibleIdsFromPreviousPhase(doc, visibilitySettingsBySurfaceType);
                }
                else
                {
                    toDelete = toDelete.Where(preBoundingBoxCollection.Contains).ToList();
                }

                formProgress = SetProgressBar(formProgress, 2);
                if (FunctionResult == Result.Cancelled)
                {
                    return Result.Cancelled;
                }

                // Removing the existing elements makes the two sets disjoint.
                // preBoundingBoxCollection feeds SetEarthLine and toDelete feeds
                // SetEarthExistingLine.
                preBoundingBoxCollection = preBoundingBoxCollection.Except(toDelete).ToList();

                // Each set is first pruned by DeleteUnBoundingBoxElement, then narrowed by
                // GetElementsInBox to the model's extremum box and walls within maxDistance.
                DeleteUnBoundingBoxElement(doc, ref preBoundingBoxCollection, view3D);

                preBoundingBoxCollection = GetElementsInBox(doc, preBoundingBoxCollection, extremumCoords,
                    lWallAnalitic[p].lWall, maxDistance, view3D);

                DeleteUnBoundingBoxElement(doc, ref toDelete, view3D);

                toDelete = GetElementsInBox(doc, toDelete, extremumCoords, lWallAnalitic[p].lWall, maxDistance, view3D);

                formProgress = SetProgressBar(formProgress, 3);
                if (FunctionResult == Result.Cancelled)
                {
                    return Result.Cancelled;
                }

                // Passed by reference into every SetEarthLine call, so a value set while handling
                // one wall or side carries on to the next.
                bool checkPreviousElements = true;

                for (int j = 0; j <= lWallAnalitic[p].lWall.Count - 1; j++)
                {
                    if (FunctionResult == Result.Cancelled)
                    {
                        return Result.Cancelled;
                    }

                    if (!lWallAnalitic[p].lWall[j].isTorc)
                    {
                        try
                        {
                            // Forward searches use the widened front distance and backward
                            // searches the widened back distance. The previous wall's points are
                            // handed in so each wall's lines can continue from its neighbour.
                            clFB directionEarthVector = lWallAnalitic[p].lWall[j].GetForwardBackwardDirection();
                            XYZ previousForward = null;
                            XYZ previousBackward = null;
                            GetPreviousWallPoint(lWallAnalitic[p], j, ref previousForward,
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

                formProgress = SetProgressBar(formProgress, 4);
                if (FunctionResult == Result.Cancelled)
                {
                    return Result.Cancelled;
                }

                try
                {
                    if (FunctionResult == Result.Cancelled)
                    {
                        return Result.Cancelled;
                    }

                    // The 3D view's phase is switched to the last id in the list of earlier
                    // phases, and the document is regenerated so existing lines are read under
                    // that phase. If the list is empty the view keeps its phase.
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
                        if (FunctionResult == Result.Cancelled)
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
                        // Restores the phase captured before the switch and regenerates. Any error
                        // while restoring is recorded and cleared, and not rethrown.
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

                formProgress = SetMaximumProgressBar(formProgress);
                for (int j = 0; j <= lWallAnalitic[p].lWall.Count - 1; j++)
                {
                    if (FunctionResult == Result.Cancelled)
                    {
                        return Result.Cancelled;
                    }

                    // After removing repeats, all three earth-line lists of each wall are moved by
                    // the model's transfMove. This happens after the search, so the search itself
                    // runs in model coordinates.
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
                        // A single wall that is not isTorc and lacks a complete front line clears
                        // allFrontLinesAreFound. When regions are cut by the front line, this
                        // makes clCutByFrontlineMessage post a message at the end.
                        if (!lWallAnalitic[p].lWall[b].SetFrontEarthAllRight())
                        {
                            allFrontLinesAreFound = false;
                        }
                    }

                    if (FunctionResult == Result.Cancelled)
                    {
                        return Result.Cancelled;
                    }
                }

                // Runs from the second to the next-to-last entry so that b - 1 and b + 1 both
                // exist. For an isTorc entry, a line from the previous wall's last forward point
                // to the next wall's first forward point is added. It is added only when both
                // neighbours have complete front lines, and the entry is then marked complete.
                // Example: ends at (5,0,0) and (6,0,0) give a 1.0 bridge.
                for (int b = 1; b <= lWallAnalitic[p].lWall.Count - 2; b++)
                {
                    if (FunctionResult == Result.Cancelled)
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
                                if (lWallAnalitic[p].lWall[b - 1].isFrontEarthAllRight && lWallAnalitic[p].lWall[b + 1].isFrontEarthAllRight)
                                {
                                    lWallAnalitic[p].lWall[b].ForwardEarth.Add(newLine);
                                    lWallAnalitic[p].lWall[b].isFrontEarthAllRight = true;
                                }
                            }
                        }

                        // The backward bridge is built the same way but needs no completeness
                        // check, and it is appended to the preceding wall's BackwardEarth list.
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

                if (FunctionResult == Result.Cancelled)
                {
                    return Result.Cancelled;
                }

                // The bar is copied into a local because a property cannot be passed by reference.
                // The possibly replaced bar is written back afterwards. Railing pairs that need a
                // warning are collected into wList.
                ProgressBar prbRailing = formProgress.prbRailing;
                lWallAnalitic[p].RailingInitialization(ref prbRailing,
                    checkRailingOnOffset, ref wList, view3D);
                formProgress.prbRailing = prbRailing;

                // Repeats are removed again, since railing initialisation runs after the first
                // pass.
                for (int i = 0; i <= lWallAnalitic[p].lWall.Count - 1; i++)
                {
                    lWallAnalitic[p].lWall[i].DistinctForwardEarth();
                    if (FunctionResult == Result.Cancelled)
                    {
                        return Result.Cancelled;
                    }
                }

                // All forward lines of the model are pooled into its Earth list. Every wall is
                // then given that same list object, not a copy, so each wall sees the whole
                // model's front line.
                if (cutWallRegionByFrontLine)
                {
                    for (int i = 0; i <= lWallAnalitic[p].lWall.Count - 1; i++)
                    {
                        lWallAnalitic[p].Earth.AddRange(lWallAnalitic[p].lWall[i].ForwardEarth);
                        if (FunctionResult == Result.Cancelled)
                        {
                            return Result.Cancelled;
                        }
                    }

                    for (int i = 0; i <= lWallAnalitic[p].lWall.Count - 1; i++)
                    {
                        lWallAnalitic[p].lWall[i].Earth = lWallAnalitic[p].Earth;
                        if (FunctionResult == Result.Cancelled)
                        {
                            return Result.Cancelled;
                        }
                    }
                }

                // For each wall i, kk becomes the next wall marked isRegionDraw; if none is found
                // before the last index, kk ends on the last wall. Example: with five walls and i
                // = 1, if walls 2 and 3 are not drawn, kk = 4. The two are joined only with no
                // warning on either, identical pattern names (binary, case-sensitive compare),
                // equal front-line status and no vertical gap in either direction.
                if (joinRegions)
                {
                    for (int i = 0; i <= lWallAnalitic[p].lWall.Count - 2; i++)
                    {
                        if (FunctionResult == Result.Cancelled)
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
                                                // On a successful join, kk takes the union frame
                                                // plus i's openings and paint frames, and i is no
                                                // longer drawn. A failed join leaves both walls as
                                                // they were.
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


                // Analysis changes are committed before drawing; each later drawing step uses its
                // own transaction.
                trCutTmp.Commit();
                lWallAnalitic[p].GridInitialization();
                formProgress.prbDraw.Minimum = 0.0;
                formProgress.prbDraw.Value = 0.0;
                // The drawing bar advances one step per wall. DoEvents lets the window repaint
                // while drawing continues on the same thread.
                formProgress.prbDraw.Maximum = lWallAnalitic[p].lWall.Count;

                for (int i = 0; i <= lWallAnalitic[p].lWall.Count - 1; i++)
                {
                    formProgress.prbDraw.Value += 1.0;
                    System.Windows.Forms.Application.DoEvents();

                    try
                    {
                        // Only walls still marked isRegionDraw after joining get a region. A
                        // failure is dropped only when the exception flag is set.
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
                        // An invalid id from the foundation's Draw means nothing was created, so
                        // it is not recorded.
                        if (foundationId != ElementId.InvalidElementId)
                        {
                            listOfNewFr.Add(foundationId);
                        }
                    }

                    if (!Information.IsNothing(lWallAnalitic[p].lWall[i].lRailing))
                    {
                        foreach (clRailing cRailing in lWallAnalitic[p].lWall[i].lRailing)
                        {
                            // A cancel during railing drawing rolls back this wall's transaction
                            // before returning.
                            if (FunctionResult == Result.Cancelled)
                            {
                                tr.RollBack();
                                return Result.Cancelled;
                            }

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

                    if (FunctionResult == Result.Cancelled)
                    {
                        return Result.Cancelled;
                    }
                }


                // The model's earth lines of all three kinds are pooled and drawn in one DrawEarth
                // call. New ids go to listOfNewFe and listOfNewFh, and removed ones to deleted.
                List<Curve> meForward = new List<Curve>();
                List<Curve> meBackward = new List<Curve>();
                List<Curve> meExist = new List<Curve>();
                for (int i = 0; i <= lWallAnalitic[p].lWall.Count - 1; i++)
                {
                    if (FunctionResult == Result.Cancelled)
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

                // The vertical range starts from the first wall's bounding box in the new view. It
                // is then widened by every non-null wall and each of its railings, and passed as
                // the top and bottom to DrawGrid.
                double ukUpper = lWallAnalitic[p].lWall[0].WW.get_BoundingBox(view).Max.Z;
                double ukLower = lWallAnalitic[p].lWall[0].WW.get_BoundingBox(view).Min.Z;

                for (int i = 0; i <= lWallAnalitic[p].lWall.Count - 1; i++)
                {
                    if (FunctionResult == Result.Cancelled)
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
                // Each DrawGrid call receives the ids of grids already drawn for earlier walls of
                // this model; the wall's own new grids are appended after the call.
                List<ElementId> gridsIds = new List<ElementId>();
                for (int i = 0; i <= lWallAnalitic[p].lWall.Count - 1; i++)
                {
                    if (FunctionResult == Result.Cancelled)
                    {
                        return Result.Cancelled;
                    }

                    lWallAnalitic[p].lWall[i].DrawGrid(viewSection, uiapp, lWallAnalitic[p].isXYChange, ukUpper,
                        ukLower, gridsIds);
                    gridsIds
                        .AddRange(lWallAnalitic[p].lWall[i].lGrid.Select(f => f.Id).ToList());
                    FenriTro.Refactoring.UIRevit.ZoomToFit.Run(doc, uidoc);
                }
                // Both conditions are needed: with a step of zero or less, the loop in
                // DrawElevationScale would never reach its upper bound. The scale's extent comes
                // from the new view's bounding box.
                if (showElevationScale & elevationScaleStep > 0)
                {
                    EnvBoundingBox boundingBoxByView = new EnvBoundingBox(doc, viewSection);
                    DrawElevationScale(doc, viewSection, boundingBoxByView, elevationScaleStep,
                        baseLevelForElevationScaleId, elevationScaleLineStyle, elevationScaleSpotElevationType,
                        showElevationScaleLeftSpotElevation,
                        showElevationScaleRightSpotElevation);
                }

                FenriTro.Refactoring.UIRevit.ZoomToFit.Run(doc, uidoc);
            }

            // The faces get their own paint back and the selection material goes.
            RemoveOldFace(doc, oldFace);
            DeleteMaterial(doc, newMaterial);

            // The new view's id and name go into the view model; StorageData then receives the 3D
            // view and the base location curve data for storage.
            ViewModelManager.MainViewModel.ElevationView = new EnvViewForUpdate() { Id = viewSection.Id, Name = viewSection.Name };

            ViewModelManager.MainViewModel.StorageData(
                view3D,
                (List<XYZ>)analyticModelBaseLocationCurve.BaseLocationSpline.ControlPoints,
                analyticModelBaseLocationCurve.ElevationDiff,
                analyticModelBaseLocationCurve.VectorForSideDetection);

            if (cutWallRegionByFrontLine)
            {
                if (!allFrontLinesAreFound)
                {
                    clCutByFrontlineMessage.Post(doc);
                }
            }

            // Merges every committed transaction of the run into one undo entry under the group's
            // name.
            tg.Assimilate();
            if (wList.Count > 0)
            {
                // One line per railing pair collected by the railing initialisation, in the form
                // (par1 ,par2).
                string mlt = MultiLangController.GetStringValueByVariableName("msgCheckPairsText") + "\r\n";
                for (int i = 0; i <= wList.Count - 1; i++)
                {
                    mlt = mlt + "(" + wList[i].par1 + " ," + wList[i].par2 + ")" + "\r\n";
                }

                MessageBox.Show(mlt, MultiLangController.GetStringValueByVariableName("taskDialogWarning"));
            }

            if (isTextBehind)
            {
                MessageBox.Show(MultiLangController.GetStringValueByVariableName("textBehindSomeWallFacesText"),MultiLangController.GetStringValueByVariableName("msgCaptionMessage"));
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// For each kept link, the linked document is reached through its instance. Ids of each
        /// enabled category are appended to LinkMembers, selected through the link's phase map.
        /// Toposolid, roads and hardscape are resolved by name with Enum.Parse at run time, which
        /// throws ArgumentException if the running BuiltInCategory has no member of that name.
        /// Stairs and ramps, and the three roof types, are queried separately.
        /// </summary>
        internal static void GetExistsElementsInLink(Document doc, View3D view3d, List<ElementsInLink> currentLinks, VisibilitySettingsBySurfaceType visibilitySettings)
        {
            foreach (var currLink in currentLinks)
            {
                var inst = doc.GetElement(currLink.LinkId) as RevitLinkInstance;
                var phaseMapping = currLink.PhaseMapping;

                Document linkDoc = inst.GetLinkDocument();

                if (visibilitySettings.useTopo)
                    currLink.LinkMembers.AddRange(CommonUtils.ForLinkElementIdBeforeCurrentPhase(doc, linkDoc, phaseMapping, BuiltInCategory.OST_Topography));
                if (visibilitySettings.useToposolid)
                {
                    string item = "OST_Toposolid";
                    BuiltInCategory bic = (BuiltInCategory)Conversions.ToLong(Enum.Parse(typeof(BuiltInCategory), item));
                    currLink.LinkMembers.AddRange(CommonUtils.ForLinkElementIdBeforeCurrentPhase(doc, linkDoc, phaseMapping, bic));
                }
                if (visibilitySettings.useFloor)
                    currLink.LinkMembers.AddRange(CommonUtils.ForLinkElementIdBeforeCurrentPhase(doc, linkDoc, phaseMapping, typeof(Floor)));
                if (visibilitySettings.useStairsRamp)
                {
                    currLink.LinkMembers.AddRange(CommonUtils.ForLinkElementIdBeforeCurrentPhase(doc, linkDoc, phaseMapping, typeof(Architecture.Stairs)));
                    currLink.LinkMembers.AddRange(CommonUtils.ForLinkElementIdBeforeCurrentPhase(doc, linkDoc, phaseMapping, BuiltInCategory.OST_Ramps));
                }
                if (visibilitySettings.useRoof)
                {
                    List<Type> roofTypes = new List<Type> { typeof(RoofBase), typeof(ExtrusionRoof), typeof(FootPrintRoof) };
                    currLink.LinkMembers.AddRange(CommonUtils.ForLinkElementIdBeforeCurrentPhase(doc, linkDoc, phaseMapping, roofTypes));
                }
                if (visibilitySettings.useRoad)
                {
                    string item = "OST_Roads";
                    BuiltInCategory bic = (BuiltInCategory)Conversions.ToLong(Enum.Parse(typeof(BuiltInCategory), item));
                    currLink.LinkMembers.AddRange(CommonUtils.ForLinkElementIdBeforeCurrentPhase(doc, linkDoc, phaseMapping, bic));
                }
                if (visibilitySettings.useHardscape)
                {
                    string item = "OST_Hardscape";
                    BuiltInCategory bic = (BuiltInCategory)Conversions.ToLong(Enum.Parse(typeof(BuiltInCategory), item));
                    currLink.LinkMembers.AddRange(CommonUtils.ForLinkElementIdBeforeCurrentPhase(doc, linkDoc, phaseMapping, bic));
                }
            }
        }

        /// <summary>
        /// With analysis off the result is empty. Otherwise only link instances collected in the
        /// given 3D view are considered. An instance is kept only when its bounding box in that
        /// view overlaps the points taken from the curves. Each result records the instance id, its
        /// type id and the type's phase map.
        /// </summary>
        internal static List<ElementsInLink> GetRevitLinks(Document doc, List<Curve> loCrv, View3D v3D, bool analyzeRevitLinks)
        {
            List<ElementsInLink> elementsInLinks = new List<ElementsInLink>();

            if (analyzeRevitLinks)
            {
                List<XYZ> pointsOnCurve = loCrv.SelectMany(x => x.Pts()).ToList();

                FilteredElementCollector col = new FilteredElementCollector(doc, v3D.Id);
                List<RevitLinkInstance> revitLinks = col.OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>().ToList();
                foreach (var item in revitLinks)
                {
                    if (!OverlayElementBBandlocrvBB(item.get_BoundingBox(v3D), pointsOnCurve))
                        continue;

                    RevitLinkType type = (RevitLinkType)doc.GetElement(item.GetTypeId());
                    ElementsInLink elementInLink = new ElementsInLink
                    {
                        LinkId = item.Id,
                        LinkTypeId = type.Id,
                        PhaseMapping = (type as RevitLinkType).GetPhaseMap() as Dictionary<ElementId, ElementId>
                    };
                    elementsInLinks.Add(elementInLink);
                }
            }
            return elementsInLinks;
        }
        #endregion

        #region LastUsedPlane
        /// <summary>
        /// Returns without doing anything for a missing, invalid or invalid-id material. Otherwise
        /// it deletes the material in its own transaction, and a failed delete is rolled back and
        /// not rethrown.
        /// </summary>
        private void DeleteMaterial(Document doc, Material newMaterial)
        {
            if (newMaterial == null)
                return;
            if (!newMaterial.IsValidObject)
                return;
            if (newMaterial.Id == null)
                return;
            if (newMaterial.Id == ElementId.InvalidElementId)
                return;
            using (Transaction trans = new Transaction(doc, "Delete Material"))
            {
                trans.Start();
                try
                {
                    doc.Delete(newMaterial.Id);
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    trans.RollBack();
                }
            }
        }
        #endregion

        #region Client
        /// <summary>
        /// Raised by the wall pick processor; the window's wall count follows the number of
        /// references in the current selection.
        /// </summary>
        public void OnSelectionChanged(object sender, WizardPickObjects.MultiPickObject.SelectionChangedEventArgs e)
        {
            VALRARO.MVVM.VM.ViewModelManager.SetWallsCount(e.References.Count);
        }
        #endregion

        /// <summary>
        /// Draws pinned horizontal detail lines at every step from the elevation base, optionally
        /// with pinned spot elevations at either end. The range is snapped outward to whole steps.
        /// Example: base 0, step 1.0, MinZ -2.3 and MaxZ 7.2 give -3 to 8, so twelve lines. The
        /// small tolerance lets the last value be reached despite floating-point build-up from
        /// repeated addition.
        /// </summary>
        internal static void DrawElevationScale(Document doc, ViewSection elevationView, EnvBoundingBox boundingBox,
                                        double dVerticalScaleStep, string sVerticalScaleElevationBaseId, ElementId idVerticalScaleLineStyle,
            ElementId idVerticalScaleSpotElevationType, bool bShowLeftSpotElevation, bool bShowRightSpotElevation)
        {
            double tolerance = 0.00001;
            double absoluteElevationBase = ElevationBaseBL.GetLevelElevationNewForCheck(doc, sVerticalScaleElevationBaseId);
            SpotDimensionType spotType = doc.GetElement(idVerticalScaleSpotElevationType) as SpotDimensionType;
            // When the spot type is missing this falls back to 0. A reference mode of 2 makes each
            // new spot elevation also get the chosen base through
            // SetElevationBaseParameterForSpotElevation.
            int variantIncrement = spotType?.get_Parameter(BuiltInParameter.SPOT_ELEV_ELEVATION_REFERENCE_MODE).AsInteger() ?? 0;
            double verticalScaleMin = absoluteElevationBase + Math.Floor((boundingBox.MinZ - absoluteElevationBase) / dVerticalScaleStep) * dVerticalScaleStep;
            double verticalScaleMax = absoluteElevationBase + Math.Ceiling((boundingBox.MaxZ - absoluteElevationBase) / dVerticalScaleStep) * dVerticalScaleStep;

            Transaction trDrawVerticalScaleLine = new Transaction(doc);
            try
            {
                trDrawVerticalScaleLine.Start("CreateElevationScale");
                for (double elevation = verticalScaleMin; elevation <= verticalScaleMax + tolerance; elevation += dVerticalScaleStep)
                {
                    DetailCurve detailCurve;
                    // In an X-axis section the line runs along X at Y = 0, otherwise along Y at X
                    // = 0. Either way it extends 10 units past the bounding box at both ends.
                    if (boundingBox.XAxisSection)
                        detailCurve = doc.Create.NewDetailCurve(
                            elevationView,
                            Line.CreateBound(
                                new XYZ(boundingBox.MinX - 10, 0, elevation),
                                new XYZ(boundingBox.MaxX + 10, 0, elevation)));
                    else
                    {
                        detailCurve = doc.Create.NewDetailCurve(
                            elevationView,
                            Line.CreateBound(
                            new XYZ(0, boundingBox.MinY - 10, elevation),
                            new XYZ(0, boundingBox.MaxY + 10, elevation)));
                    }

                    detailCurve.LineStyle = doc.GetElement(idVerticalScaleLineStyle);
                    detailCurve.Pinned = true;
                    doc.Regenerate();

                    if (bShowLeftSpotElevation)
                    {
                        // The left arrow sits 5 units outside the box minimum, inside the 10-unit
                        // line overhang; the right one sits 5 units past the maximum.
                        XYZ ptLeftPointArrow;
                        if (boundingBox.XAxisSection)
                            ptLeftPointArrow = new XYZ(boundingBox.MinX - 5, 0, elevation);
                        else
                        {
                            ptLeftPointArrow = new XYZ(0, boundingBox.MinY - 5, elevation);
                        }
                        SpotDimension spotDimLeft = doc.Create.NewSpotElevation(
                            elevationView,
                            new Reference(detailCurve),
                            ptLeftPointArrow,
                            ptLeftPointArrow,
                            ptLeftPointArrow,
                            ptLeftPointArrow,
                            false);
                        spotDimLeft.ChangeTypeId(spotType.Id);
                        spotDimLeft.Pinned = true;
                        doc.Regenerate();

                        if (variantIncrement == 2)
                            ElevationBaseBL.SetElevationBaseParameterForSpotElevation(doc, spotDimLeft,
                                sVerticalScaleElevationBaseId);
                    }

                    if (bShowRightSpotElevation)
                    {
                        XYZ ptRightPointArrow;
                        if (boundingBox.XAxisSection)
                            ptRightPointArrow = new XYZ(boundingBox.MaxX + 5, 0, elevation);
                        else
                        {
                            ptRightPointArrow = new XYZ(0, boundingBox.MaxY + 5, elevation);
                        }
                        SpotDimension spotDimRight = doc.Create.NewSpotElevation(
                            elevationView,
                            new Reference(detailCurve),
                            ptRightPointArrow,
                            ptRightPointArrow,
                            ptRightPointArrow,
                            ptRightPointArrow,
                            false);
                        spotDimRight.ChangeTypeId(spotType.Id);
                        spotDimRight.Pinned = true;
                        doc.Regenerate();

                        if (variantIncrement == 2)
                            ElevationBaseBL.SetElevationBaseParameterForSpotElevation(doc, spotDimRight,
                                sVerticalScaleElevationBaseId);
                    }
                }

                trDrawVerticalScaleLine.Commit();
            }
            finally
            {
                // If any step throws, the transaction is disposed without Commit, which in the
                // Revit API rolls back the lines already made; the exception still propagates to
                // the caller.
                if (trDrawVerticalScaleLine != null) trDrawVerticalScaleLine.Dispose();
            }
        }

        /// <summary>
        /// Collects the ids that clPhases returns for phases before the current one, for every
        /// enabled category, into one list. listTopoId is only a holder that is reused between
        /// categories. Ids are not de-duplicated, and with nothing enabled the list is empty.
        /// </summary>
        internal static List<ElementId> GetVisibleIdsFromPreviousPhase(Document doc, VisibilitySettingsBySurfaceType visibilitySettings)
        {
            List<ElementId> ElementIdsFloorToRemove = new List<ElementId>();
            List<ElementId> listTopoId = new List<ElementId>();

            if (visibilitySettings.useTopo)
            {
                listTopoId = clPhases.ElementIdBeforeCurrentPhase(doc, BuiltInCategory.OST_Topography);
                ElementIdsFloorToRemove.AddRange(listTopoId);
            }
            if (visibilitySettings.useToposolid)
            {
                string item = "OST_Toposolid";
                BuiltInCategory bic = (BuiltInCategory)Conversions.ToLong(Enum.Parse(typeof(BuiltInCategory), item));
                listTopoId = clPhases.ElementIdBeforeCurrentPhase(doc, bic);
                ElementIdsFloorToRemove.AddRange(listTopoId);
            }
            if (visibilitySettings.useFloor)
            {
                listTopoId = clPhases.ElementIdBeforeCurrentPhase(doc, new List<Type> { typeof(Floor) });
                ElementIdsFloorToRemove.AddRange(listTopoId);
            }


            if (visibilitySettings.useRoof)
            {
                List<Type> roofTypes = new List<Type> { typeof(RoofBase), typeof(ExtrusionRoof), typeof(FootPrintRoof) };
                listTopoId = clPhases.ElementIdBeforeCurrentPhase(doc, roofTypes);
                ElementIdsFloorToRemove.AddRange(listTopoId);
            }
            if (visibilitySettings.useStairsRamp)
            {
                listTopoId = clPhases.ElementIdBeforeCurrentPhase(doc, new List<Type> { typeof(Architecture.Stairs) });
                ElementIdsFloorToRemove.AddRange(listTopoId);
                listTopoId = clPhases.ElementIdBeforeCurrentPhase(doc, BuiltInCategory.OST_Ramps);
                ElementIdsFloorToRemove.AddRange(listTopoId);
            }
            if (visibilitySettings.useRoad)
            {
                string item = "OST_Roads";
                BuiltInCategory bic = (BuiltInCategory)Conversions.ToLong(Enum.Parse(typeof(BuiltInCategory), item));
                listTopoId = clPhases.ElementIdBeforeCurrentPhase(doc, bic);
                ElementIdsFloorToRemove.AddRange(listTopoId);
            }
            if (visibilitySettings.useHardscape)
            {
                string item = "OST_Hardscape";
                BuiltInCategory bic = (BuiltInCategory)Conversions.ToLong(Enum.Parse(typeof(BuiltInCategory), item));
                listTopoId = clPhases.ElementIdBeforeCurrentPhase(doc, bic);
                ElementIdsFloorToRemove.AddRange(listTopoId);
            }
            return ElementIdsFloorToRemove;
        }

        /// <summary>
        /// A HermiteSpline becomes a polyline with one bound line between each pair of consecutive
        /// control points; for example four control points give three lines. Any other curve type
        /// is returned alone in the list. Line.CreateBound throws if two consecutive points
        /// coincide.
        /// </summary>
        public List<Curve> getLinesFromHS(Curve c)
        {
            List<Curve> returnValue = new List<Curve>();
            if (c.GetType() == typeof(HermiteSpline))
            {
                var hs = (HermiteSpline)c;
                int icurv = 0;
                int loopTo = hs.ControlPoints.Count - 2;
                for (icurv = 0; icurv <= loopTo; icurv++)
                {
                    Line line = Line.CreateBound(hs.ControlPoints[icurv], hs.ControlPoints[icurv + 1]);
                    returnValue.Add(line);
                }
            }
            else
                returnValue.Add(c);
            return returnValue;
        }

        /// <summary>
        /// Fills the first bar and forces a layout pass so the full bar shows before drawing
        /// starts.
        /// </summary>
        internal static formProgressWPF SetMaximumProgressBar(formProgressWPF frm)
        {
            frm.prbTopography.Value = frm.prbTopography.Maximum;
            System.Windows.Forms.Application.DoEvents();
            frm.prbTopography.UpdateLayout();
            return frm;
        }

        /// <summary>
        /// Same category switches as AddExistElements, but each id set comes from
        /// clPhases.ElementIdVisible for the given 3D view, so only elements visible there are
        /// returned.
        /// </summary>
        internal static List<ElementId> GetVisibleElementIds(Document doc, VisibilitySettingsBySurfaceType visibilitySettings,
            View3D V3D)
        {
            List<ElementId> ElementIdsFloorToRemove = new List<ElementId>();
            if (visibilitySettings.useTopo)
                ElementIdsFloorToRemove.AddRange(clPhases.ElementIdVisible(doc, BuiltInCategory.OST_Topography, V3D));
            if (visibilitySettings.useToposolid)
            {
                string item = "OST_Toposolid";
                BuiltInCategory bic = (BuiltInCategory)Conversions.ToLong(Enum.Parse(typeof(BuiltInCategory), item));
                ElementIdsFloorToRemove.AddRange(clPhases.ElementIdVisible(doc, bic, V3D));
            }
            if (visibilitySettings.useFloor)
                ElementIdsFloorToRemove.AddRange(clPhases.ElementIdVisible(doc, typeof(Floor), V3D));
            if (visibilitySettings.useRoof)
            {
                List<Type> roofTypes = new List<Type> { typeof(RoofBase), typeof(ExtrusionRoof), typeof(FootPrintRoof) };
                ElementIdsFloorToRemove.AddRange(clPhases.ElementIdVisible(doc, roofTypes, V3D));
            }
            if (visibilitySettings.useStairsRamp)
            {
                ElementIdsFloorToRemove.AddRange(clPhases.ElementIdVisible(doc, typeof(Architecture.Stairs), V3D));
                ElementIdsFloorToRemove.AddRange(clPhases.ElementIdVisible(doc, BuiltInCategory.OST_Ramps, V3D));
            }
            if (visibilitySettings.useRoad)
            {
                string item = "OST_Roads";
                BuiltInCategory bic = (BuiltInCategory)Conversions.ToLong(Enum.Parse(typeof(BuiltInCategory), item));
                ElementIdsFloorToRemove.AddRange(clPhases.ElementIdVisible(doc, bic, V3D));
            }
            if (visibilitySettings.useHardscape)
            {
                string item = "OST_Hardscape";
                BuiltInCategory bic = (BuiltInCategory)Conversions.ToLong(Enum.Parse(typeof(BuiltInCategory), item));
                ElementIdsFloorToRemove.AddRange(clPhases.ElementIdVisible(doc, bic, V3D));
            }
            return ElementIdsFloorToRemove;
        }

        /// <summary>
        /// Sets the first bar to the step number (1 to 4 of a maximum of 7). DoEvents pumps pending
        /// window messages so the form updates while Execute keeps the thread busy.
        /// </summary>
        internal static formProgressWPF SetProgressBar(formProgressWPF frm, int val)
        {
            frm.prbTopography.Value = val;
            System.Windows.Forms.Application.DoEvents();

            return frm;
        }

        /// <summary>
        /// The first wall's location curve initialises the box through SetMinMaxXY, even if that
        /// wall is isTorc. Later walls that are not isTorc extend it through GetMinMaxXY. The box
        /// is then padded on every side by 1.1 times the area; for example, an area of 2.6 widens
        /// each side by 2.86.
        /// </summary>
        internal static void MinMaxXYWork(clAnaliticModel AM, double ValidationArea, ref ExtremumCoords ec)
        {
            Curve c = AM.lWall[0].WLC;
            mTopo.SetMinMaxXY(c, ref ec, ValidationArea);

            int iWall = 1;
            int loopTo = AM.lWall.Count - 1;
            for (iWall = 1; iWall <= loopTo; iWall++)
            {
                if (AM.lWall[iWall].isTorc)
                    continue;
                c = AM.lWall[iWall].WLC;
                mTopo.GetMinMaxXY(c, ref ec, ValidationArea);
            }
            ChangeValueMinMax(ValidationArea, ref ec);
        }

        internal static formProgressWPF ShowForm(UIApplication uiApp, TransactionGroup transGroup, Transaction globTrans, string folderPath)
        {
            mFunction.delegSub d = RollbackTransaction;
            formProgressWPF frmPrb = new formProgressWPF(d, globTrans, transGroup);
            bool exTest = Conversions.ToBoolean(Interaction.IIf(Conversions.ToDouble(clReestrParam.GetValue("ProgressArrangeShow", folderPath, "1")) == 1.0, true, false));
            if (exTest)
            {
                System.Drawing.Point pt = WindowLocationProviderNS.WindowLocationProvider.GetLocationPoint(uiApp);
                frmPrb.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                frmPrb.Top = pt.Y - 80;
                frmPrb.Left = pt.X;
                frmPrb.Show();
            }
            frmPrb.prbTopography.Minimum = 0D;
            frmPrb.prbTopography.Value = 0D;
            frmPrb.prbTopography.Maximum = 7D;
            return frmPrb;
        }

        /// <summary>
        /// Returns ids of the enabled categories as reported by
        /// clPhases.ElementIdBeforeCurrentPhase, in category order and with no de-duplication. The
        /// local list shadows the instance field of the same name, which this static method cannot
        /// reach.
        /// </summary>
        internal static List<ElementId> AddExistElements(Document doc, VisibilitySettingsBySurfaceType visibilitySettings)
        {
            List<ElementId> TempElements = new List<ElementId>();
            if (visibilitySettings.useTopo)
                TempElements.AddRange(clPhases.ElementIdBeforeCurrentPhase(doc, BuiltInCategory.OST_Topography));
            if (visibilitySettings.useToposolid)
            {
                string item = "OST_Toposolid";
                BuiltInCategory bic = (BuiltInCategory)Conversions.ToLong(Enum.Parse(typeof(BuiltInCategory), item));
                TempElements.AddRange(clPhases.ElementIdBeforeCurrentPhase(doc, bic));
            }
            if (visibilitySettings.useFloor)
                TempElements.AddRange(clPhases.ElementIdBeforeCurrentPhase(doc, typeof(Floor)));
            if (visibilitySettings.useStairsRamp)
            {
                TempElements.AddRange(clPhases.ElementIdBeforeCurrentPhase(doc, typeof(Architecture.Stairs)));
                TempElements.AddRange(clPhases.ElementIdBeforeCurrentPhase(doc, BuiltInCategory.OST_Ramps));
            }
            if (visibilitySettings.useRoof)
            {
                List<Type> roofTypes = new List<Type> { typeof(RoofBase), typeof(ExtrusionRoof), typeof(FootPrintRoof) };
                TempElements.AddRange(clPhases.ElementIdBeforeCurrentPhase(doc, roofTypes));
            }
            if (visibilitySettings.useRoad)
            {
                string item = "OST_Roads";
                BuiltInCategory bic = (BuiltInCategory)Conversions.ToLong(Enum.Parse(typeof(BuiltInCategory), item));
                TempElements.AddRange(clPhases.ElementIdBeforeCurrentPhase(doc, bic));
            }
            if (visibilitySettings.useHardscape)
            {
                string item = "OST_Hardscape";
                BuiltInCategory bic = (BuiltInCategory)Conversions.ToLong(Enum.Parse(typeof(BuiltInCategory), item));
                TempElements.AddRange(clPhases.ElementIdBeforeCurrentPhase(doc, bic));
            }
            return TempElements;
        }

        /// <summary>
        /// Pads the X and Y extremes by 1.1 times the area, so the box reaches slightly beyond the
        /// widest search distance on every side.
        /// </summary>
        private static void ChangeValueMinMax(double ValidationArea, ref ExtremumCoords ec)
        {
            ec.MinX -= 1.1 * ValidationArea;
            ec.MinY -= 1.1 * ValidationArea;
            ec.MaxX += 1.1 * ValidationArea;
            ec.MaxY += 1.1 * ValidationArea;
        }
    }
}
