/*
 * Builds and holds the view models behind the tool's upper and lower panels, one pair per
 * MainMode, and gives commands typed getters and setters for the values in them. Init must run
 * first: it reads the initial settings for the active document, builds every view model from them,
 * and subscribes to the ViewActivating event, which Finish later removes. Before Init,
 * GetViewModel returns (null, null), so most accessors return a fixed fallback value or do
 * nothing. Several modes use one object for both panels, so writing through either half changes
 * the same state. GetInitialSettings goes the other way and gathers the current view model values
 * back into one InitialSettings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using UltimateTopographyEditTool.Common.DTO;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddLine;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddPoints;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromEdge;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromFace;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.PointsSelection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SlopePath;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SplitLine;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddFaces.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddFaces.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddLine.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddPoints.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddPoints.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.InsertMidPoints.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.MatchReferenceSurface.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.MatchReferenceSurface.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.PointSelectionView.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.PointSelectionView.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.Simplify.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SlopePath.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SplitLine.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SurfaceFromEdge.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.UndoRedoPanelNS;
using UltimateTopographyEditTool.IoC;
using Document = Autodesk.Revit.DB.Document;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS
{
    using UltimateTopographyEditTool.Common.EnumsNS; // here, not above: other parts hold global types of the same names

    internal class ViewModelManager : IViewModelManager
    {
        /// <summary>
        /// Injected source of the per-tool settings that Init passes into the view model
        /// constructors.
        /// </summary>
        private readonly IInitialSettingsManager _initialSettingsManager;
        /// <summary>
        /// Maps each MainMode to its (upper, down) pair. It stays null until Init runs, and each
        /// Init replaces it with a new dictionary of twelve modes. Either half of a pair may be
        /// null; Start and SpecifyRegion have no upper view model.
        /// </summary>
        private Dictionary<MainMode, (object upperViewModel, object downViewModel)> _dict;
        /// <summary>
        /// Document taken from the active UI document during Init and passed to the constructors of
        /// the view models that need it.
        /// </summary>
        private Document _doc;
        /// <summary>
        /// Kept only so that Finish can detach the same handler from the same application. It is
        /// null before Init, which makes Finish a no-op.
        /// </summary>
        private UIApplication _uiApp;

        public ViewModelManager(IInitialSettingsManager initialSettingsManager)
        {
            _initialSettingsManager = initialSettingsManager;
        }

        /// <summary>
        /// Lookup that every accessor goes through. It returns (null, null) both before Init and
        /// for a mode that has no entry. Callers cast each half with 'as', so a missing or
        /// differently typed view model becomes null and sends them to their fallback branch.
        /// </summary>
        public (object uppperViewModel, object downViewModel) GetViewModel(MainMode mainMode)
        {
            if (_dict is null) return (null, null);
            if (!_dict.ContainsKey(mainMode)) return (null, null);

            return _dict[mainMode];
        }

        public void Init(UIApplication uiapp)
        {
            _uiApp = uiapp;
            // Init needs an active UI document: both _doc and the initial settings come from it.
            _doc = uiapp.ActiveUIDocument.Document;
            UndoRedoViewModel.ResetInstance();
            // The settings have to be read before any view model is built, because each
            // constructor below receives its matching part of this object.
            var initialSettings = GetInitialSettings(uiapp);
            var pointSelectionDownViewModel = new PointSelectionDownViewModel(uiapp.ActiveUIDocument);
            // These view models are kept in locals so that one instance can fill both halves of
            // its mode's tuple below. For SlopePath, InsertMidPoints, SurfaceFromEdge, AddLines,
            // SplitLine and Simplify, the upper and down entries are the same object.
            var slopePathUpViewModel =
                new SlopePathUpViewModel(_doc, initialSettings.SlopePathInitialSettings);
            var insertMidPointsUpViewModel = new InsertMidPointsViewModel();
            var addLinesUpViewModel = new AddLineViewModel(initialSettings.AddLineInitialSettings);
            var fromEdgeViewModel = new SurfaceFromEdgeViewModel(_doc, initialSettings.FromEdgeInitialSettings);
            var splitLineViewModel = new SplitLineViewModel(_doc, initialSettings.SplitLineInitialSettings);
            var simplifyViewModel = new SimplifyViewModel();

            // Start, PickPoints and SpecifyRegion share one
            // PointSelectionDownViewModel. That is why SetSpecifyRegionEnabled and
            // SetSpecifySurfaceRegionStartLabel reach it through Start, while
            // SetIsGetConnectedPointsEnabled reaches the same object through
            // PickPoints.
            _dict = new Dictionary<MainMode, (object upperViewModel, object downViewModel)>
            {
                { MainMode.Start, (null, pointSelectionDownViewModel) },
                {
                    // A new upper view model is built on each Init, starting from the saved
                    // PointsSelectionInitialSettings rather than from any earlier instance.
                    MainMode.PickPoints, (new PointSelectionUpperViewModel(_doc, initialSettings.PointsSelectionInitialSettings),
                        pointSelectionDownViewModel)
                },
                {
                    // AddPoints, AddFace and MatchReferenceSurface get separate down view models
                    // that are built without arguments, so only their upper halves carry document
                    // or settings state.
                    MainMode.AddPoints, (new AddPointsUpViewModel(_doc, initialSettings.AddPointsInitialSettings),
                        new AddPointsDownViewModel())
                },
                {
                    MainMode.AddFace, (new AddFacesUpViewModel(_doc, initialSettings.FromFaceInitialSettings), new AddFacesDownViewModel())
                },
                { MainMode.SlopePath, (slopePathUpViewModel, slopePathUpViewModel) },
                { MainMode.InsertMidPoints, (insertMidPointsUpViewModel, insertMidPointsUpViewModel) },
                { MainMode.SurfaceFromEdge, (fromEdgeViewModel, fromEdgeViewModel) },
                { MainMode.AddLines, (addLinesUpViewModel, addLinesUpViewModel) },
                {
                    // This upper view model takes only the document and no initial settings, so
                    // GetInitialSettings has no part for it.
                    MainMode.MatchReferenceSurface,
                    (new MatchReferenceSurfaceUpViewModel(_doc),
                        new MatchReferenceSurfaceDownViewModel())
                },
                { MainMode.SplitLine, (splitLineViewModel, splitLineViewModel) },
                { MainMode.Simplify, (simplifyViewModel, simplifyViewModel) },
                { MainMode.SpecifyRegion, (null, pointSelectionDownViewModel) }
            };

            // Finish must run to detach this handler. Until then every view switch in the
            // application runs ViewChangeHandler.
            uiapp.ViewActivating += ViewChangeHandler;
        }

        /// <summary>
        /// Reads the settings for the document of the active UI document through the injected
        /// manager.
        /// </summary>
        private InitialSettings GetInitialSettings(UIApplication uiApp)
        {
            return _initialSettingsManager.GetInitialSettings(uiApp.ActiveUIDocument.Document);
        }

        /// <summary>
        /// Runs on each view activation. It first updates whether region specifying is allowed in
        /// the incoming view, and then ends a region pick that is still in progress.
        /// </summary>
        private void ViewChangeHandler(object sender, ViewActivatingEventArgs args)
        {
            SetSpecifyRegionEnabled(args);
            StopSpecifyRegion();
        }

        private void StopSpecifyRegion()
        {
            // Acts only while the current state's PostAction is SpecifyRegion. In that case it
            // sends an Esc key press so the region selection running in the old view ends.
            if (!IoCContainer.CurrentState.PostAction.Equals(PostAction.SpecifyRegion)) return;
            IoCContainer.PressKey.Esc();
        }

        private void SetSpecifyRegionEnabled(ViewActivatingEventArgs args)
        {
            // Start's down entry is the PointSelectionDownViewModel shared with PickPoints and
            // SpecifyRegion, so the flag set here is seen in all three modes. Before Init the cast
            // gives null and nothing changes.
            var pointsSelectionDownViewModel = GetViewModel(MainMode.Start).downViewModel as PointSelectionDownViewModel;
            if (pointsSelectionDownViewModel is null) return;

            var newView = args.NewActiveView;
            // Uses args.NewActiveView because ViewActivating is raised before the switch happens;
            // at this point the active view is still the old one.
            pointsSelectionDownViewModel.IsSpecifySurfaceEnabled = IoCContainer.FiltersFactory.IsViewProperForSpecifyBorder(newView);
        }
        /// <summary>
        /// Passes the value, which may be null, to the PickPoints upper view model. Does nothing
        /// before Init.
        /// </summary>
        public void SetPointElevation(double? value)
        {
            var pointsSelectionUpperVM = GetViewModel(MainMode.PickPoints).uppperViewModel as PointSelectionUpperViewModel;
            if (pointsSelectionUpperVM is null) return;

            pointsSelectionUpperVM.SetPointElevation(value);
        }

        /// <summary>
        /// The count is passed on as text, exactly as given.
        /// </summary>
        public void SetNumberOfPoints(string text)
        {
            var pointsSelectionUpperVM = GetViewModel(MainMode.PickPoints).uppperViewModel as PointSelectionUpperViewModel;
            if (pointsSelectionUpperVM is null) return;

            pointsSelectionUpperVM.NumberOfPoints = text;
        }

        /// <summary>
        /// Returns null when there is no PickPoints upper view model; otherwise it returns whatever
        /// that view model computes.
        /// </summary>
        public double? GetAddedElevationValue()
        {
            var pointsSelectionUpperVM = GetViewModel(MainMode.PickPoints).uppperViewModel as PointSelectionUpperViewModel;
            if (pointsSelectionUpperVM is null) return null;
            return pointsSelectionUpperVM.GetAddedElevation();
        }

        public double? GetElevationValue()
        {
            var pointsSelectionUpperVM = GetViewModel(MainMode.PickPoints).uppperViewModel as PointSelectionUpperViewModel;
            if (pointsSelectionUpperVM is null) return null;
            return pointsSelectionUpperVM.GetElevation();
        }

        /// <summary>
        /// Clears the checked state of the tool icons on the PickPoints upper panel.
        /// </summary>
        public void UnsetAllIconTools()
        {
            var pointsSelectionUpperVM = GetViewModel(MainMode.PickPoints).uppperViewModel as PointSelectionUpperViewModel;
            if (pointsSelectionUpperVM is null) return;

            pointsSelectionUpperVM.UncheckAllToolIcons();
        }

        /// <summary>
        /// Returns false before Init, so callers then behave as if a single copy was selected.
        /// </summary>
        public bool IsMultipleCopy()
        {
            var pointsSelectionUpperVM = GetViewModel(MainMode.PickPoints).uppperViewModel as PointSelectionUpperViewModel;
            if (pointsSelectionUpperVM is null) return false;
            return pointsSelectionUpperVM.IsMultiple;
        }

        public void SetIsMultipleCopyVisible(bool isVisible)
        {
            var pointsSelectionUpperVM = GetViewModel(MainMode.PickPoints).uppperViewModel as PointSelectionUpperViewModel;
            if (pointsSelectionUpperVM is null) return;
            pointsSelectionUpperVM.SetMultipleVisibility(isVisible);
        }

        /// <summary>
        /// Returns Ignore when there is no view model. Otherwise it reads the ElevationType of the
        /// current SelectedItem, so that item has to be set.
        /// </summary>
        public ElevationType GetAddPointsMode()
        {
            var addPointsUpVM = GetViewModel(MainMode.AddPoints).uppperViewModel as AddPointsUpViewModel;
            if (addPointsUpVM is null) return ElevationType.Ignore;
            return addPointsUpVM.SelectedItem.ElevationType;
        }

        public double? GetAddPointsElevation()
        {
            var addPointsUpVM = GetViewModel(MainMode.AddPoints).uppperViewModel as AddPointsUpViewModel;
            if (addPointsUpVM is null) return null;
            return addPointsUpVM.GetElevationValue();
        }

        /// <summary>
        /// Returns null before Init; callers have to handle a null properties object.
        /// </summary>
        public AddFaceProperties GetAddFaceProperties()
        {
            var addFacesUpVM = GetViewModel(MainMode.AddFace).uppperViewModel as AddFacesUpViewModel;
            if (addFacesUpVM is null) return null;
            return addFacesUpVM.GetAddFacesProperties();
        }

        /// <summary>
        /// Arc curve value of the slope path panel, or null when there is no view model.
        /// </summary>
        public double? GetSlopePathArcCurve()
        {
            var slopePathViewModel = GetViewModel(MainMode.SlopePath).uppperViewModel as SlopePathUpViewModel;
            if (slopePathViewModel is null) return null;
            return slopePathViewModel.ArcCurve;
        }

        public void SetSlopePathArcCurve(double value)
        {
            var slopePathViewModel = GetViewModel(MainMode.SlopePath).uppperViewModel as SlopePathUpViewModel;
            if (slopePathViewModel is null) return;

            slopePathViewModel.ArcCurve = value;
        }

        /// <summary>
        /// Passes the picked points to the slope path view model, which fills its fields from them.
        /// </summary>
        public void SlopePathSetFields(IList<XYZ> points)
        {
            var slopePathViewModel = GetViewModel(MainMode.SlopePath).uppperViewModel as SlopePathUpViewModel;
            if (slopePathViewModel is null) return;

            slopePathViewModel.SetDataFromPoints(points);
        }

        /// <summary>
        /// Asks the view model to recompute its values for the given length.
        /// </summary>
        public void SlopePathRecalculateValues(double length)
        {
            var slopePathViewModel = GetViewModel(MainMode.SlopePath).uppperViewModel as SlopePathUpViewModel;
            if (slopePathViewModel is null) return;

            slopePathViewModel.RecalculateValues(length);
        }

        /// <summary>
        /// Returns 1 when there is no view model. Otherwise the end elevation is computed by the
        /// view model from flatLength.
        /// </summary>
        public double GetSlopePathGetEndElevation(double flatLength)
        {
            var slopePathViewModel = GetViewModel(MainMode.SlopePath).uppperViewModel as SlopePathUpViewModel;
            if (slopePathViewModel is null) return 1;
            return slopePathViewModel.CalculateEndElevation(flatLength);
        }

        /// <summary>
        /// The fallback is (0, 1): density 0 and arc curve 1, returned when the InsertMidPoints
        /// view model is missing.
        /// </summary>
        public (int density, double arcCurve) GetInsertMidPointsProperties()
        {
            var insertMidPointsViewModel = GetViewModel(MainMode.InsertMidPoints).uppperViewModel as InsertMidPointsViewModel;
            if (insertMidPointsViewModel is null) return (0, 1);

            return insertMidPointsViewModel.GetPreviewProperties();
        }

        public void SetInsertMidPointsArcCurve(double value)
        {
            var insertMidPointsViewModel = GetViewModel(MainMode.InsertMidPoints).uppperViewModel as InsertMidPointsViewModel;
            if (insertMidPointsViewModel is null) return;

            insertMidPointsViewModel.SetArcCurve(value);
        }

        /// <summary>
        /// The SurfaceFromEdge getters fall back to false, SurfaceBody, false and 1 when the view
        /// model is missing.
        /// </summary>
        public bool SurfaceFromEdgeAreContoursInTopoSelectable()
        {
            var fromEdgeViewModel = GetViewModel(MainMode.SurfaceFromEdge).uppperViewModel as SurfaceFromEdgeViewModel;
            if (fromEdgeViewModel is null) return false;
            return fromEdgeViewModel.AreContoursInTopoSelectable;
        }

        public SurfaceFromEdgeSelectionMode SurfaceFromEdgeGetOption()
        {
            var fromEdgeViewModel = GetViewModel(MainMode.SurfaceFromEdge).uppperViewModel as SurfaceFromEdgeViewModel;
            if (fromEdgeViewModel is null) return SurfaceFromEdgeSelectionMode.SurfaceBody;
            return fromEdgeViewModel.Option;
        }

        public bool SurfaceFromEdgeIsChain()
        {
            var fromEdgeViewModel = GetViewModel(MainMode.SurfaceFromEdge).uppperViewModel as SurfaceFromEdgeViewModel;
            if (fromEdgeViewModel is null) return false;
            return fromEdgeViewModel.IsChain;
        }

        public double GetSurfaceFromEdgeHeight()
        {
            var fromEdgeViewModel = GetViewModel(MainMode.SurfaceFromEdge).uppperViewModel as SurfaceFromEdgeViewModel;
            if (fromEdgeViewModel is null) return 1;
            return fromEdgeViewModel.GetHeight();
        }

        /// <summary>
        /// Returns the GetInvalid value rather than null when there is no view model, so callers
        /// check for that value instead of testing for null.
        /// </summary>
        public AddLinesTesselationSettings GetAddLinesTesselationSettings()
        {
            var addLineViewModel = GetViewModel(MainMode.AddLines).uppperViewModel as AddLineViewModel;
            if (addLineViewModel is null) return AddLinesTesselationSettings.GetInvalid();
            return addLineViewModel.GetTesselationSettings();
        }

        /// <summary>
        /// The AddLines setters write counts straight into the view model's properties and do
        /// nothing before Init.
        /// </summary>
        public void AddLinesSetNumberOfLines(int count)
        {
            var addLineViewModel = GetViewModel(MainMode.AddLines).uppperViewModel as AddLineViewModel;
            if (addLineViewModel is null) return;
            addLineViewModel.NumberOfLines = count;
        }

        public void AddLinesSetNumberOfPoints(int count)
        {
            var addLineViewModel = GetViewModel(MainMode.AddLines).uppperViewModel as AddLineViewModel;
            if (addLineViewModel is null) return;
            addLineViewModel.NumberOfPoints = count;
        }

        /// <summary>
        /// Passes the density to the AddFace upper view model.
        /// </summary>
        public void AddFacesSetDensity(double value)
        {
            var addFacesViewModel = GetViewModel(MainMode.AddFace).uppperViewModel as AddFacesUpViewModel;
            if (addFacesViewModel is null) return;

            addFacesViewModel.SetDensity(value);
        }

        /// <summary>
        /// Passes the density to the InsertMidPoints view model; this density is the first item
        /// returned by GetInsertMidPointsProperties.
        /// </summary>
        public void SetInsertMidPointsDensity(int value)
        {
            var insertMidPointsViewModel = GetViewModel(MainMode.InsertMidPoints).uppperViewModel as InsertMidPointsViewModel;
            if (insertMidPointsViewModel is null) return;

            insertMidPointsViewModel.SetDensity(value);
        }

        public void SetIsGetConnectedPointsEnabled(bool value)
        {
            var pointsSelectionVM = GetViewModel(MainMode.PickPoints).downViewModel as PointSelectionDownViewModel;
            if (pointsSelectionVM is null) return;

            pointsSelectionVM.IsGetConnectedPointsEnabled = value;
        }

        /// <summary>
        /// Returns Ignore before Init; otherwise it returns the mode currently chosen on the
        /// AddFace upper panel.
        /// </summary>
        public AddFaceMode GetAddFaceMode()
        {
            var addFacesUpViewModel = GetViewModel(MainMode.AddFace).uppperViewModel as AddFacesUpViewModel;
            if (addFacesUpViewModel is null) return AddFaceMode.Ignore;

            return addFacesUpViewModel.AddFaceMode;
        }

        public void SetSpecifySurfaceRegionStartLabel()
        {
            var pointsSelectionDownViewModel = GetViewModel(MainMode.Start).downViewModel as PointSelectionDownViewModel;
            if (pointsSelectionDownViewModel is null) return;

            pointsSelectionDownViewModel.SetSepcifySurfaceBorderStartLabel();
        }

        /// <summary>
        /// Builds a new InitialSettings from the current panel values; Init uses the same type as
        /// its input. Most parts fall back to their GetDefault value when the view model is
        /// missing. The AddPoints part is null in that case. The SlopePath part reads _dict
        /// directly, so this method needs Init to have run.
        /// </summary>
        public InitialSettings GetInitialSettings()
        {
            return new InitialSettings()
            {
                SlopePathInitialSettings = GetSlopePathInitialSettings(),
                AddPointsInitialSettings = GetAddPointsInitialSettings(),
                PointsSelectionInitialSettings = GetPointsSelectionInitialSettings(),
                AddLineInitialSettings = GetAddLinesInitialSettings(),
                FromEdgeInitialSettings = GetFromEdgeInitialSettings(),
                FromFaceInitialSettings = GetFromFaceInitialSettings(),
                SplitLineInitialSettings = GetSplitLineInitialSettings()
            };
        }

        /// <summary>
        /// Each private getter below reads one view model's current settings, or returns that
        /// settings type's default when the view model is missing.
        /// </summary>
        private SplitLineInitialSettings GetSplitLineInitialSettings()
        {
            var splitLineVM = GetViewModel(MainMode.SplitLine).uppperViewModel as SplitLineViewModel;
            if (splitLineVM is null) return SplitLineInitialSettings.GetDefault();
            return splitLineVM.GetSplitLineInitialSettings();
        }

        private FromFaceInitialSettings GetFromFaceInitialSettings()
        {
            var fromFacesVM = GetViewModel(MainMode.AddFace).uppperViewModel as AddFacesUpViewModel;
            if (fromFacesVM is null) return FromFaceInitialSettings.GetDefault();
            return fromFacesVM.GetSettings();
        }

        private FromEdgeInitialSettings GetFromEdgeInitialSettings()
        {
            var fromEdgeVM = GetViewModel(MainMode.SurfaceFromEdge).uppperViewModel as SurfaceFromEdgeViewModel;
            if (fromEdgeVM is null) return FromEdgeInitialSettings.GetDefault();
            return fromEdgeVM.GetSettings();
        }

        private AddLineInitialSettings GetAddLinesInitialSettings()
        {
            var addLinesVM = GetViewModel(MainMode.AddLines).uppperViewModel as AddLineViewModel;
            if (addLinesVM is null) return AddLineInitialSettings.GetDefault();
            return addLinesVM.GetSettings();
        }

        private PointsSelectionInitialSettings GetPointsSelectionInitialSettings()
        {
            var pointSelectionVM = GetViewModel(MainMode.PickPoints).uppperViewModel as PointSelectionUpperViewModel;
            if (pointSelectionVM is null) return PointsSelectionInitialSettings.GetDefault();
            return pointSelectionVM.GetSettings();
        }

        /// <summary>
        /// Unlike the other getters, this one returns null rather than a default when the AddPoints
        /// view model is missing.
        /// </summary>
        private AddPointsInitialSettings GetAddPointsInitialSettings()
        {
            var addPointsVM = GetViewModel(MainMode.AddPoints).uppperViewModel as AddPointsUpViewModel;
            if (addPointsVM is null) return null;
            return addPointsVM.GetSettings();
        }

        /// <summary>
        /// Asks the slope path view model to reset its values; does nothing before Init.
        /// </summary>
        public void SlopePathResetFields()
        {
            var slopePathViewModel = GetViewModel(MainMode.SlopePath).uppperViewModel as SlopePathUpViewModel;
            if (slopePathViewModel is null) return;

            slopePathViewModel.ResetValues();
        }

        /// <summary>
        /// Returns 1 when there is no view model; otherwise it returns the height offset from the
        /// MatchReferenceSurface panel.
        /// </summary>
        public double GetMatchReferenceSurfaceOffset()
        {
            var matchReferenceSurfaceVM = GetViewModel(MainMode.MatchReferenceSurface).uppperViewModel as MatchReferenceSurfaceUpViewModel;
            if (matchReferenceSurfaceVM is null) return 1;
            return matchReferenceSurfaceVM.GetMatchReferenceSurfaceHeightOffset();
        }

        /// <summary>
        /// Returns ContantUp before Init; otherwise it returns the insertion type currently chosen.
        /// </summary>
        public MatchReferenceSurfaceType GetMatchReferenceSurfaceInsertionType()
        {
            var matchReferenceSurfaceVM = GetViewModel(MainMode.MatchReferenceSurface).uppperViewModel as MatchReferenceSurfaceUpViewModel;
            if (matchReferenceSurfaceVM is null) return MatchReferenceSurfaceType.ContantUp;
            return matchReferenceSurfaceVM.Type;
        }

        public void SetMatchReferenceSurfacePointsCount(int count)
        {
            var matchReferenceSurfaceVM = GetViewModel(MainMode.MatchReferenceSurface).uppperViewModel as MatchReferenceSurfaceUpViewModel;
            if (matchReferenceSurfaceVM is null) return;
            matchReferenceSurfaceVM.PointsCount = count;
        }

        /// <summary>
        /// Picks the elevation type in three steps. With no view model it returns Ignore. When
        /// SplitLineMode is Original it returns NoChange, whatever element is selected. Otherwise
        /// it returns the selected element's ElevationType. For example, Original mode with a
        /// selected element gives NoChange.
        /// </summary>
        public ElevationType GetSplitLineMode()
        {
            var splitLineVM = GetViewModel(MainMode.SplitLine).uppperViewModel as SplitLineViewModel;
            if (splitLineVM is null) return ElevationType.Ignore;

            if (splitLineVM.SplitLineMode.Equals(SplitLineMode.Original)) return ElevationType.NoChange;

            return splitLineVM.SelectedElevationTypeElement.ElevationType;
        }

        /// <summary>
        /// Null when there is no view model; otherwise the offset value that the view model
        /// supplies.
        /// </summary>
        public double? GetSplitLineOffset()
        {
            var splitLineVM = GetViewModel(MainMode.SplitLine).uppperViewModel as SplitLineViewModel;
            if (splitLineVM is null) return null;
            return splitLineVM.GetOffsetValue();
        }

        /// <summary>
        /// Returns Base before Init.
        /// </summary>
        public SplitLineDrawMode GetSplitLineDrawingMode()
        {
            var splitLineVM = GetViewModel(MainMode.SplitLine).uppperViewModel as SplitLineViewModel;
            if (splitLineVM is null) return SplitLineDrawMode.Base;
            return splitLineVM.SplitLineDrawMode;
        }

        /// <summary>
        /// Passes the count of interior points to the Simplify view model.
        /// </summary>
        public void SimplifySetInteriorPointsCount(int value)
        {
            var simplifyVM = GetViewModel(MainMode.Simplify).uppperViewModel as SimplifyViewModel;
            if (simplifyVM is null) return;

            simplifyVM.SetInternalPointsCount(value);
        }

        /// <summary>
        /// Returns 1 when there is no view model; otherwise it returns the percentage the view
        /// model supplies.
        /// </summary>
        public double SimplifyGetPercentageValue()
        {
            var simplifyVM = GetViewModel(MainMode.Simplify).uppperViewModel as SimplifyViewModel;
            if (simplifyVM is null) return 1;
            return simplifyVM.GetPercentageValue();
        }

        /// <summary>
        /// Asks the PickPoints upper view model to update its selection type text.
        /// </summary>
        public void PointsSelectorSetSelectionTypeString()
        {
            var pointsSelectionVM = GetViewModel(MainMode.PickPoints).uppperViewModel as PointSelectionUpperViewModel;
            if (pointsSelectionVM is null) return;

            pointsSelectionVM.SetSelectionTypeString();
        }

        /// <summary>
        /// This flag goes to the PickPoints upper view model, not to the SplitLine view model.
        /// </summary>
        public void SetIsSplitLineInterpolateVisible(bool isAvailable)
        {
            var pointsSelectionVM = GetViewModel(MainMode.PickPoints).uppperViewModel as PointSelectionUpperViewModel;
            if (pointsSelectionVM is null) return;
            pointsSelectionVM.SetIsSplitLineInterpolateVisible(isAvailable);
        }

        /// <summary>
        /// The CAD selection mode is stored on the AddLines view model and read back by
        /// GetAddLinesCadSelectionMode, which returns Ignore before Init.
        /// </summary>
        public void SetAddLinesCadSelectionMode(AddLineSelectionCadMode cadSelection)
        {
            var addLinesVM = GetViewModel(MainMode.AddLines).uppperViewModel as AddLineViewModel;
            if (addLinesVM is null) return;

            addLinesVM.CadSelectionMode = cadSelection;
        }

        public AddLineSelectionCadMode GetAddLinesCadSelectionMode()
        {
            var addLinesVM = GetViewModel(MainMode.AddLines).uppperViewModel as AddLineViewModel;
            if (addLinesVM is null) return AddLineSelectionCadMode.Ignore;
            return addLinesVM.CadSelectionMode;
        }

        /// <summary>
        /// Stores the given name in the view model's CadFileName property.
        /// </summary>
        public void AddLinesSetCadName(string finName)
        {
            var addLinesVM = GetViewModel(MainMode.AddLines).uppperViewModel as AddLineViewModel;
            if (addLinesVM is null) return;
            addLinesVM.CadFileName = finName;
        }

        /// <summary>
        /// Returns false before Init, which means the lines are not inserted as split lines.
        /// </summary>
        public bool AddLinesIsInsertAsSplitLines()
        {
            var addLinesVM = GetViewModel(MainMode.AddLines).uppperViewModel as AddLineViewModel;
            if (addLinesVM is null) return false;
            return addLinesVM.InsertAsSplitLines;
        }

        /// <summary>
        /// Detaches the handler from the application stored by Init and returns at once if Init
        /// never ran. It does not clear _dict, so the accessors keep working on the last view
        /// models.
        /// </summary>
        public void Finish()
        {
            if (_uiApp is null) return;
            _uiApp.ViewActivating -= ViewChangeHandler;
        }

        /// <summary>
        /// Indexes _dict directly rather than through GetViewModel, so it needs _dict to be set. If
        /// the entry is not a SlopePathUpViewModel, the null-conditional call and ?? return the
        /// default settings.
        /// </summary>
        private SlopePathInitialSettings GetSlopePathInitialSettings()
        {
            var slopePathViewModel = _dict[MainMode.SlopePath].upperViewModel as SlopePathUpViewModel;
            return slopePathViewModel?.GetSlopePathInitialSettings() ?? SlopePathInitialSettings.GetDefault();
        }
    }
}
