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
using FenriTro.Refactoring.Points;
using System.Windows.Controls;
using FenriTro.Refactoring.Links;
using static FenriTro.Refactoring.UESettings;

namespace prjUE
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public partial class prjUEMain : IExternalCommand, IExternalCommandAvailability
    {
        #region параметры Main

        List<ElementId> TempElements;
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
        /// Fills LinkMembers of each link with the ids of the chosen surface types in the link's
        /// document, mapped to this document's phases by the link's phase map. Lists are appended,
        /// so calling twice adds duplicates.
        /// </summary>
        internal static void GetExistsElementsInLink(Document doc, View3D view3d, List<ElementsInLink> currentLinks, VisibilitySettingsBySurfaceType visibilitySettings)
        {
            foreach (var currLink in currentLinks)
            {
                var inst = doc.GetElement(currLink.LinkId) as RevitLinkInstance;
                var phaseMapping = currLink.PhaseMapping;

                // GetLinkDocument gives null for an unloaded link, and inst is null if LinkId no
                // longer names a link instance.
                Document linkDoc = inst.GetLinkDocument();

                if (visibilitySettings.useTopo)
                    currLink.LinkMembers.AddRange(CommonUtils.ForLinkElementIdBeforeCurrentPhase(doc, linkDoc, phaseMapping, BuiltInCategory.OST_Topography));
                if (visibilitySettings.useToposolid)
                {
                    string item = "OST_Toposolid";
                    // Toposolid, Roads and Hardscape are looked up by name at run time instead of
                    // using enum members directly; Enum.Parse throws if the running Revit has no
                    // category of that name.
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
                    // RoofBase is given together with its subclasses, so the helper receives every
                    // kind of roof.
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
        /// Only links visible in v3D whose bounding box overlaps the points of loCrv are kept. When
        /// analyzeRevitLinks is false the list is empty, not null.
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
                    // get_BoundingBox can give null for a link with no extent in the view; the
                    // overlap check receives it as is.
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
        /// Skips null, deleted or unassigned materials, so it can be called on a material that may
        /// never have been created.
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
                    // A failed delete is rolled back and silently ignored; the material stays.
                    trans.RollBack();
                }
            }
        }
        #endregion

        #region Client
        public void OnSelectionChanged(object sender, WizardPickObjects.MultiPickObject.SelectionChangedEventArgs e)
        {
            VALRARO.MVVM.VM.ViewModelManager.SetWallsCount(e.References.Count);
        }
        #endregion

        internal static void DrawElevationScale(Document doc, ViewSection elevationView, EnvBoundingBox boundingBox,
                                        double dVerticalScaleStep, string sVerticalScaleElevationBaseId, ElementId idVerticalScaleLineStyle,
            ElementId idVerticalScaleSpotElevationType, bool bShowLeftSpotElevation, bool bShowRightSpotElevation)
        {
            // Tolerance keeps the top tick when repeated addition of dVerticalScaleStep leaves
            // elevation a hair above verticalScaleMax from floating-point drift.
            double tolerance = 0.00001;
            double absoluteElevationBase = ElevationBaseBL.GetLevelElevationNewForCheck(doc, sVerticalScaleElevationBaseId);
            SpotDimensionType spotType = doc.GetElement(idVerticalScaleSpotElevationType) as SpotDimensionType;
            // A missing spot type gives 0 here, but ChangeTypeId below reads spotType.Id, so a
            // spot type is needed whenever either spot elevation is shown.
            int variantIncrement = spotType?.get_Parameter(BuiltInParameter.SPOT_ELEV_ELEVATION_REFERENCE_MODE).AsInteger() ?? 0;
            // Ticks snap to whole steps measured from the elevation base, not from zero. Example:
            // base 10, step 2, MinZ 13.5 gives 10 + floor(1.75) * 2 = 12; MaxZ 18.1 gives 10 +
            // ceil(4.05) * 2 = 20, so the ticks are 12, 14, ..., 20.
            double verticalScaleMin = absoluteElevationBase + Math.Floor((boundingBox.MinZ - absoluteElevationBase) / dVerticalScaleStep) * dVerticalScaleStep;
            double verticalScaleMax = absoluteElevationBase + Math.Ceiling((boundingBox.MaxZ - absoluteElevationBase) / dVerticalScaleStep) * dVerticalScaleStep;

            Transaction trDrawVerticalScaleLine = new Transaction(doc);
            try
            {
                trDrawVerticalScaleLine.Start("CreateElevationScale");
                // dVerticalScaleStep must be positive; zero or a negative step never moves
                // elevation past verticalScaleMax.
                for (double elevation = verticalScaleMin; elevation <= verticalScaleMax + tolerance; elevation += dVerticalScaleStep)
                {
                    DetailCurve detailCurve;
                    // XAxisSection picks the plane the scale lies in: lines run along X at Y = 0,
                    // otherwise along Y at X = 0. Each line reaches 10 units past the box on both
                    // sides.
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
                    // Regenerate before building the Reference so the new detail curve has
                    // geometry the spot elevation can attach to.
                    doc.Regenerate();

                    if (bShowLeftSpotElevation)
                    {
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

                        // Only when the spot type's elevation reference mode is 2 does the spot
                        // get the chosen elevation base written onto it; other modes keep their
                        // own base.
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

                // All lines and spots are committed as one step, so an exception before this point
                // leaves none of them in the document.
                trDrawVerticalScaleLine.Commit();
            }
            finally
            {
                if (trDrawVerticalScaleLine != null) trDrawVerticalScaleLine.Dispose();
            }
        }

        /// <summary>
        /// Ids of the enabled surface kinds that exist before the current phase. The list holds no
        /// duplicates only if the categories and types queried do not overlap.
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
        /// A HermiteSpline becomes straight segments between consecutive control points, so n
        /// points give n - 1 lines. Any other curve is passed through unchanged. Two control points
        /// that coincide make Line.CreateBound throw.
        /// </summary>
        public List<Curve> getLinesFromHS(Curve c)
        {
            List<Curve> returnValue = new List<Curve>();
            // The exact type is compared, so a class derived from HermiteSpline is not split.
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

        internal static formProgressWPF SetMaximumProgressBar(formProgressWPF frm)
        {
            frm.prbTopography.Value = frm.prbTopography.Maximum;
            // DoEvents pumps messages so the progress bar repaints while Revit keeps the UI thread
            // busy.
            System.Windows.Forms.Application.DoEvents();
            frm.prbTopography.UpdateLayout();
            return frm;
        }

        /// <summary>
        /// The same kinds of surfaces as the phase-based collection, but filtered by what V3D
        /// shows.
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

        internal static formProgressWPF SetProgressBar(formProgressWPF frm, int val)
        {
            frm.prbTopography.Value = (double)val;
            System.Windows.Forms.Application.DoEvents();

            return frm;
        }

        /// <summary>
        /// lWall must hold at least one wall. The first wall starts the extremes through
        /// SetMinMaxXY, and later walls widen them unless isTorc is set. The first wall is used
        /// even if isTorc is set on it.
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
            // Padding is applied once, after every wall has been measured.
            ChangeValueMinMax(ValidationArea, ref ec);
        }

        internal static formProgressWPF ShowForm(UIApplication uiApp, TransactionGroup transGroup, Transaction globTrans, string folderPath)
        {
            mFunction.delegSub d = RollbackTransaction;
            formProgressWPF frmPrb = new formProgressWPF(d, globTrans, transGroup);
            // The window is shown only when the stored ProgressArrangeShow value is 1; the default
            // is "1". It is always created and returned, so progress calls work on a hidden window
            // too.
            bool exTest = Conversions.ToBoolean(Interaction.IIf(Conversions.ToDouble(clReestrParam.GetValue("ProgressArrangeShow", folderPath, "1")) == 1.0, true, false));
            if (exTest)
            {
                System.Drawing.Point pt = WindowLocationProviderNS.WindowLocationProvider.GetLocationPoint(uiApp);
                frmPrb.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                // The window is placed 80 pixels above the point given by the location provider.
                frmPrb.Top = pt.Y - 80;
                frmPrb.Left = pt.X;
                frmPrb.Show();
            }
            frmPrb.prbTopography.Minimum = 0D;
            frmPrb.prbTopography.Value = 0D;
            // Seven progress steps; SetProgressBar values are expected to stay between 0 and 7.
            frmPrb.prbTopography.Maximum = 7D;
            return frmPrb;
        }

        /// <summary>
        /// The local list hides the TempElements field; the field is not filled here.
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
        /// Grows the XY extremes by 1.1 times ValidationArea on every side. Example: ValidationArea
        /// 10 and MinX 0, MaxX 50 give -11 and 61.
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
