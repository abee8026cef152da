/*
 * Maps each tool step to a pair of models and exposes typed getters and setters that reach into
 * those models. The models are built by ShowUpView from one document's stored settings. Each
 * accessor looks up its step, casts Item1 or Item2 to the expected type, and on a failed cast
 * returns a fixed fallback or does nothing. ShowUpView must run before any other member, because
 * until then the map is null. GetLastSettingsUsed gathers the current settings of six steps into
 * one DocumentData. A ViewActivating handler keeps the specify-surface button in step with whether
 * the newly active view is orthogonal.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ToolStep = UltimateTopographyEditTool.Common.EnumsNS.MainMode; // ToolStep is 161's MainMode under another name
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.InsertMidPoints.Up;
using FaceSelectionMode = UltimateTopographyEditTool.Common.EnumsNS.AddFaceMode; // FaceSelectionMode is 161's AddFaceMode under another name
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ToolModeController : IPropertyBinder
{
    private readonly ISecondaryAccessor _secondaryAccessor;

    /// <summary>
    /// Holds a pair of models per step. Start and PickPoints share one SpecifySurfaceViewModel as
    /// Item2, and SlopePath, InsertMidPoints, SurfaceFromEdge and AddLines use the same object in
    /// both slots. The map is null until ShowUpView fills it.
    /// </summary>
    private Dictionary<ToolStep, (object, object)> _stepModels;

    private Document _document;

    public ToolModeController(ISecondaryAccessor secondaryAccessor)
    {
        _secondaryAccessor = secondaryAccessor;
    }

    /// <summary>
    /// Throws KeyNotFoundException for a step missing from the map, and NullReferenceException if
    /// ShowUpView has not run.
    /// </summary>
    public (object, object) GetProperty(ToolStep step)
    {
        return _stepModels[step];
    }

    public void ShowUpView(UIApplication uiApplication)
    {
        // The document is stored first because several models below are built with it.
        _document = uiApplication.ActiveUIDocument.Document;

        CommandArgs.Init();

        // Loads the stored settings for the active document; several models below are seeded from
        // their own part of them.
        DocumentData documentData = ViewData(uiApplication);

        // One instance serves both Start and PickPoints, so a change made through either step
        // reaches the same panel.
        SpecifySurfaceViewModel specifySurfaceViewModel = new SpecifySurfaceViewModel(uiApplication.ActiveUIDocument);
        ElevationArcViewModel slopePathViewModel = new ElevationArcViewModel(_document, documentData.GetSlopePathSettings());
        InsertMidPointsViewModel insertMidPointsVM = new InsertMidPointsViewModel();
        AddLinesViewModel addLinesViewModel = new AddLinesViewModel(documentData.GetAddLinesSettings());
        SurfaceFromEdgeTool surfaceFromEdgeTool = new SurfaceFromEdgeTool(_document, documentData.GetSurfaceFromEdgeSettings());

        // The map is replaced wholesale on each call, so models from an earlier call can no longer
        // be reached through GetProperty.
        _stepModels = new Dictionary<ToolStep, (object, object)>
        {
            { ToolStep.Start, (null, specifySurfaceViewModel) },
            { ToolStep.PickPoints, (new ElevationPointsViewModel(_document, documentData.GetPickPointsSettings()), specifySurfaceViewModel) },
            { ToolStep.AddPoints, (new AddPointsTool(documentData.GetAddPointsSettings()), new AddPointsPanel()) },
            { ToolStep.AddFace, (new ElevationViewModel(_document, documentData.GetAddFaceSettings()), new UndoInsertViewModel()) },
            { ToolStep.SlopePath, (slopePathViewModel, slopePathViewModel) },
            { ToolStep.InsertMidPoints, (insertMidPointsVM, insertMidPointsVM) },
            { ToolStep.SurfaceFromEdge, (surfaceFromEdgeTool, surfaceFromEdgeTool) },
            { ToolStep.AddLines, (addLinesViewModel, addLinesViewModel) },
        };

        // Subscribing here makes every later view switch update the specify-surface button.
        uiApplication.ViewActivating += UiApplicationOnViewActivating;
    }

    private DocumentData ViewData(UIApplication uiApplication)
    {
        return _secondaryAccessor.AccessSecondary(uiApplication.ActiveUIDocument.Document);
    }

    private void UiApplicationOnViewActivating(object sender, Autodesk.Revit.UI.Events.ViewActivatingEventArgs e)
    {
        // The enabled flag is updated first; the event is then raised only if SurfaceFromEdge is
        // the active command.
        UiApplicationOnViewActivatingImplementation(e);
        SyncSpecifySurfaceRegionButton();
    }

    private void SyncSpecifySurfaceRegionButton()
    {
        // The event is raised only while SurfaceFromEdge is the active command; in any other mode
        // a view switch just updates the button.
        if (!ServiceLocator.GetCommandManager().GetActiveCommand().Equals(CommandId.SurfaceFromEdge)) return;
        ServiceLocator.GetExternalEvent().Raise();
    }

    private void UiApplicationOnViewActivatingImplementation(Autodesk.Revit.UI.Events.ViewActivatingEventArgs e)
    {
        // Reads the panel in the Start step's second slot; the as-cast gives null for any other
        // type, and the method then stops.
        SpecifySurfaceViewModel specifySurfaceViewModel = GetProperty(ToolStep.Start).Item2 as SpecifySurfaceViewModel;
        if (specifySurfaceViewModel == null) return;
        View view = e.NewActiveView;
        // Uses the view being activated, not the current one, because ViewActivating fires while
        // the switch is still under way.
        specifySurfaceViewModel.IsSpecifySurfaceEnabled = ServiceLocator.GetSurfaceFromEdgeOperation().IsViewOrthogonal(view);

    }

    /// <summary>
    /// Writes the height through SetPointElevationValue; a null height is passed on unchanged.
    /// </summary>
    public void SetPickPointsHeight(double? height)
    {
        ElevationPointsViewModel pickPointsViewVM = GetProperty(ToolStep.PickPoints).Item1 as ElevationPointsViewModel;
        if (pickPointsViewVM == null) return;
        pickPointsViewVM.SetPointElevationValue(height);
    }

    public void SetPickPointsNumberOfPoints(string numberOfPointsString)
    {
        ElevationPointsViewModel pickPointsViewVM = GetProperty(ToolStep.PickPoints).Item1 as ElevationPointsViewModel;
        if (pickPointsViewVM == null) return;
        pickPointsViewVM.NumberOfPoints = numberOfPointsString;
    }

    public double? GetPickPointsHeight()
    {
        ElevationPointsViewModel pickPointsViewVM = GetProperty(ToolStep.PickPoints).Item1 as ElevationPointsViewModel;
        if (pickPointsViewVM == null) return null;
        // Reads GetAddedElevationValue, while GetPickMinSpacing below reads
        // GetPointElevationValue, the value that SetPickPointsHeight writes.
        return pickPointsViewVM.GetAddedElevationValue();
    }

    public double? GetPickMinSpacing()
    {
        ElevationPointsViewModel pickPointsViewVM = GetProperty(ToolStep.PickPoints).Item1 as ElevationPointsViewModel;
        if (pickPointsViewVM == null) return null;
        return pickPointsViewVM.GetPointElevationValue();
    }
    public void SyncPickPointsButtonsState()
    {
        ElevationPointsViewModel pickPointsViewVM = GetProperty(ToolStep.PickPoints).Item1 as ElevationPointsViewModel;
        if (pickPointsViewVM == null) return;
        pickPointsViewVM.ClearButtonPushedStates();
    }

    public bool GetMultipleSelection()
    {
        ElevationPointsViewModel pickPointsViewVM = GetProperty(ToolStep.PickPoints).Item1 as ElevationPointsViewModel;
        if (pickPointsViewVM == null) return false;
        return pickPointsViewVM.IsMultiple;
    }

    /// <summary>
    /// Uses ?. so that a missing or mistyped PickPoints model makes this a no-op, like the explicit
    /// null checks elsewhere.
    /// </summary>
    public void SetMultipleSelection(bool isMultipleSeletion)
    {
        (GetProperty(ToolStep.PickPoints).Item1 as ElevationPointsViewModel)?.SetMultipleVisibility(isMultipleSeletion);
    }

    public ElevationType GetAddPointsElevationType()
    {
        AddPointsTool addPointsViewVM = GetProperty(ToolStep.AddPoints).Item1 as AddPointsTool;
        if (addPointsViewVM == null) return ElevationType.InternalOrigin;
        return addPointsViewVM.SelectedItem.GetElevationType();
    }

    public double? GetAddPointsPointsHeight()
    {
        AddPointsTool addPointsViewVM = GetProperty(ToolStep.AddPoints).Item1 as AddPointsTool;
        if (addPointsViewVM == null) return null;
        return addPointsViewVM.GetHeight();
    }

    public OffsetRequest GetTypedDoubleClickSelectionAgent()
    {
        // Builds the request through BuildOffset; returns null when the AddFace slot holds no
        // ElevationViewModel.
        ElevationViewModel addFaceVM = GetProperty(ToolStep.AddFace).Item1 as ElevationViewModel;
        if (addFaceVM == null) return null;
        return addFaceVM.BuildOffset();
    }

    public double? GetSlopeArcCurve()
    {
        ElevationArcViewModel slopePathVM = GetProperty(ToolStep.SlopePath).Item1 as ElevationArcViewModel;
        if (slopePathVM == null) return null;
        return slopePathVM.ArcCurve;
    }

    public void SetSlopePathArcCurve(double arcCurve)
    {
        ElevationArcViewModel slopePathVM = GetProperty(ToolStep.SlopePath).Item1 as ElevationArcViewModel;
        if (slopePathVM == null) return;
        slopePathVM.ArcCurve = arcCurve;
    }

    /// <summary>
    /// Passes the picked points to the SlopePath model through SetFromPoints.
    /// </summary>
    public void SetSlopePathPolylineCoordinates(IList<XYZ> polylineCoordinates)
    {
        ElevationArcViewModel slopePathVM = GetProperty(ToolStep.SlopePath).Item1 as ElevationArcViewModel;
        if (slopePathVM == null) return;
        slopePathVM.SetFromPoints(polylineCoordinates);
    }

    /// <summary>
    /// Despite its generic name, this touches only the SlopePath model, through ApplyValueChange.
    /// </summary>
    public void SetSetting(double value)
    {
        ElevationArcViewModel slopePathVM = GetProperty(ToolStep.SlopePath).Item1 as ElevationArcViewModel;
        if (slopePathVM == null) return;
        slopePathVM.ApplyValueChange(value);
    }

    /// <summary>
    /// Converts the given distance to an elevation through the SlopePath model, and returns 0 when
    /// that model is absent.
    /// </summary>
    public double GetSlopePathSlopeCorrection(double slopeCorrection)
    {
        ElevationArcViewModel slopePathVM = GetProperty(ToolStep.SlopePath).Item1 as ElevationArcViewModel;
        if (slopePathVM == null) return 0;
        return slopePathVM.GetElevationForDistance(slopeCorrection);
    }

    /// <summary>
    /// Applying changes here means calling Reset on the SlopePath model.
    /// </summary>
    public void ApplySlopeChanges()
    {
        ElevationArcViewModel slopePathVM = GetProperty(ToolStep.SlopePath).Item1 as ElevationArcViewModel;
        if (slopePathVM == null) return;
        slopePathVM.Reset();
    }

    public (int, double) GetInsertMidPointsPreviewProperties()
    {
        InsertMidPointsViewModel insertMidPointsVM = GetProperty(ToolStep.InsertMidPoints).Item1 as InsertMidPointsViewModel;
        // (0, 0) is the fallback pair when no InsertMidPoints model is present.
        if (insertMidPointsVM == null) return (0, 0d);
        return insertMidPointsVM.GetPreviewProperties();
    }

    /// <summary>
    /// Forwards to SetArcCurve of the InsertMidPoints model.
    /// </summary>
    public void SetLimit(double value)
    {
        InsertMidPointsViewModel insertMidPointsVM = GetProperty(ToolStep.InsertMidPoints).Item1 as InsertMidPointsViewModel;
        if (insertMidPointsVM == null) return;
        insertMidPointsVM.SetArcCurve(value);
    }

    public bool GetSurfaceFromEdgeContourIsTopoSelectable()
    {
        SurfaceFromEdgeTool surfaceFromEdgeVM = GetProperty(ToolStep.SurfaceFromEdge).Item1 as SurfaceFromEdgeTool;
        if (surfaceFromEdgeVM == null) return false;
        return surfaceFromEdgeVM.AreContoursInTopoSelectable;
    }

    /// <summary>
    /// Without a SurfaceFromEdgeTool, the option falls back to SnapTarget.Edge.
    /// </summary>
    public SnapTarget GetSurfaceFromEdgeSurfaceOption()
    {

        SurfaceFromEdgeTool surfaceFromEdgeVM = GetProperty(ToolStep.SurfaceFromEdge).Item1 as SurfaceFromEdgeTool;
        if (surfaceFromEdgeVM == null) return SnapTarget.Edge;
        return surfaceFromEdgeVM.Option;
    }

    public bool GetSurfaceFromEdgeSurfaceIsChain()
    {
        SurfaceFromEdgeTool surfaceFromEdgeVM = GetProperty(ToolStep.SurfaceFromEdge).Item1 as SurfaceFromEdgeTool;
        if (surfaceFromEdgeVM == null) return false;
        return surfaceFromEdgeVM.IsChain;
    }

    /// <summary>
    /// The height comes from GetFromBasePoint, or is 0 when the tool is absent.
    /// </summary>
    public double GetSurfaceFromEdgeHeight()
    {
        SurfaceFromEdgeTool surfaceFromEdgeVM = GetProperty(ToolStep.SurfaceFromEdge).Item1 as SurfaceFromEdgeTool;
        if (surfaceFromEdgeVM == null) return 0;
        return surfaceFromEdgeVM.GetFromBasePoint();
    }

    /// <summary>
    /// Without an AddLines model, the settings come from AddLinesCurveSettings.CreateDefault.
    /// </summary>
    public AddLinesCurveSettings GetAddLinesCurveSettings()
    {
        AddLinesViewModel addLinesVM = GetProperty(ToolStep.AddLines).Item1 as AddLinesViewModel;
        if (addLinesVM == null) return AddLinesCurveSettings.CreateDefault();
        return addLinesVM.BuildRequest();
    }

    public void SetAddLineNumberOfLines(int addLinesVMBytesCount)
    {
        AddLinesViewModel addLinesVM = GetProperty(ToolStep.AddLines).Item1 as AddLinesViewModel;
        if (addLinesVM == null) return;
        addLinesVM.NumberOfLines = addLinesVMBytesCount;
    }

    /// <summary>
    /// Sets NumberOfPoints on the AddLines model, while SetAddLineNumberOfLines sets NumberOfLines.
    /// </summary>
    public void SetSettingIndex(int addLinesVMBytesCount)
    {
        AddLinesViewModel addLinesVM = GetProperty(ToolStep.AddLines).Item1 as AddLinesViewModel;
        if (addLinesVM == null) return;
        addLinesVM.NumberOfPoints = addLinesVMBytesCount;
    }

    /// <summary>
    /// Passes the value to the AddFace model as its density, through SetDensityValue.
    /// </summary>
    public void SetScale(double radius)
    {
        ElevationViewModel addFaceVM = GetProperty(ToolStep.AddFace).Item1 as ElevationViewModel;
        if (addFaceVM == null) return;
        addFaceVM.SetDensityValue(radius);
    }

    /// <summary>
    /// Sets the InsertMidPoints density, whereas SetLimit sets its arc curve.
    /// </summary>
    public void SetLimitIndex(int density)
    {
        InsertMidPointsViewModel insertMidPointsVM = GetProperty(ToolStep.InsertMidPoints).Item1 as InsertMidPointsViewModel;
        if (insertMidPointsVM == null) return;
        insertMidPointsVM.SetDensity(density);
    }

    /// <summary>
    /// Reads the second slot of PickPoints, which holds the same SpecifySurfaceViewModel as Start,
    /// so this turns that panel's connected-points button on or off.
    /// </summary>
    public void SetSettingFlag(bool isPointConnectivityEnabled)
    {
        SpecifySurfaceViewModel specifySurfaceViewModel = GetProperty(ToolStep.PickPoints).Item2 as SpecifySurfaceViewModel;
        if (specifySurfaceViewModel == null) return;
        specifySurfaceViewModel.IsGetConnectedPointsEnabled = isPointConnectivityEnabled;
    }

    public FaceSelectionMode GetAddFaceCreatePointOption()
    {
        ElevationViewModel addFaceVM = GetProperty(ToolStep.AddFace).Item1 as ElevationViewModel;
        // WholeFace is the fallback creation mode when AddFace holds no ElevationViewModel.
        if (addFaceVM == null) return FaceSelectionMode.WholeFace;
        return addFaceVM.AddFaceMode;
    }

    public void ClearSurfaceFromEdgeSurfaceSpecifyLabel()
    {
        SpecifySurfaceViewModel specifySurfaceViewModel = GetProperty(ToolStep.Start).Item2 as SpecifySurfaceViewModel;
        if (specifySurfaceViewModel == null) return;
        // Puts back the default label, replacing the active label that StartSpecifySurface set.
        specifySurfaceViewModel.ResetSpecifySurfaceLabel();
    }

    public DocumentData GetLastSettingsUsed()
    {
        // Starts from an empty DocumentData and joins the settings of each of the six steps in
        // turn, in this fixed order.
        DocumentData projectStorage = new DocumentData();

        projectStorage.Join(GetSlopePathProjectStorage());
        projectStorage.Join(GetAddPointsProjectStorage());
        projectStorage.Join(GetPickPointsProjectStorage());
        projectStorage.Join(GetAddLinesProjectStorage());
        projectStorage.Join(GetSurfaceFromEdgeProjectStorage());
        projectStorage.Join(GetAddFaceProjectStorage());

        return projectStorage;
    }

    private PlacementOptions GetAddFaceProjectStorage()
    {
        ElevationViewModel addFaceVM = GetProperty(ToolStep.AddFace).Item1 as ElevationViewModel;
        if (addFaceVM == null) return PlacementOptions.CreateDefault();
        return addFaceVM.BuildRequest();
    }

    private PayloadData GetSurfaceFromEdgeProjectStorage()
    {
        SurfaceFromEdgeTool surfaceFromEdgeVM = GetProperty(ToolStep.SurfaceFromEdge).Item1 as SurfaceFromEdgeTool;
        if (surfaceFromEdgeVM == null) return PayloadData.CreateDefault();
        return surfaceFromEdgeVM.GetProjectStorage();
    }

    private AddLinesOptions GetAddLinesProjectStorage()
    {
        AddLinesViewModel addLinesVM = GetProperty(ToolStep.AddLines).Item1 as AddLinesViewModel;
        if (addLinesVM == null) return AddLinesOptions.CreateDefault();
        return addLinesVM.CreateSettings();
    }

    private ElevationSetting GetPickPointsProjectStorage()
    {
        ElevationPointsViewModel pickPointsViewVM = GetProperty(ToolStep.PickPoints).Item1 as ElevationPointsViewModel;
        if (pickPointsViewVM == null) return ElevationSetting.CreateDefault();
        return pickPointsViewVM.BuildElevationSetting();
    }

    private ElevationSettings GetAddPointsProjectStorage()
    {
        AddPointsTool addPointsViewVM = GetProperty(ToolStep.AddPoints).Item1 as AddPointsTool;
        // Returns null here, rather than a default object, when no AddPointsTool is present.
        if (addPointsViewVM == null) return null;
        return addPointsViewVM.GetElevationSettings();
    }

    public void SetLimitFlag(bool value)
    {
        ElevationPointsViewModel pickPointsViewVM = GetProperty(ToolStep.PickPoints).Item1 as ElevationPointsViewModel;
        if (pickPointsViewVM == null) return;
        // Sets the visibility of the split-lines interpolation option on the PickPoints model.
        pickPointsViewVM.SetSplitLinesInterpolateVisible(value);
    }

    public void SetAddLinesCadSelectionMode(SelectionSource cadSelectionMode)
    {
        AddLinesViewModel addLinesVM = GetProperty(ToolStep.AddLines).Item1 as AddLinesViewModel;
        if (addLinesVM == null) return;
        addLinesVM.CadSelectionMode = cadSelectionMode;
    }

    private OperationConfig GetSlopePathProjectStorage()
    {
        // Indexes the map directly rather than through GetProperty, with the same result; ??
        // supplies the defaults when the cast fails.
        return (_stepModels[ToolStep.SlopePath].Item1 as ElevationArcViewModel)?.CreateSnapshot() ?? OperationConfig.CreateDefault();
    }

    public SelectionSource GetAddLinesCadSelectionMode()
    {
        AddLinesViewModel addLinesVM = GetProperty(ToolStep.AddLines).Item1 as AddLinesViewModel;
        // Ini is the fallback source when no AddLines model is present.
        if (addLinesVM == null) return SelectionSource.Ini;
        return addLinesVM.CadSelectionMode;
    }

    /// <summary>
    /// Stores the text as the CadFileName of the AddLines model.
    /// </summary>
    public void SetSettingText(string cadFileName)
    {
        AddLinesViewModel addLinesVM = GetProperty(ToolStep.AddLines).Item1 as AddLinesViewModel;
        if (addLinesVM == null) return;
        addLinesVM.CadFileName = cadFileName;
    }

    public bool GetAddLinesInsertAsSplitLines()
    {
        AddLinesViewModel addLinesVM = GetProperty(ToolStep.AddLines).Item1 as AddLinesViewModel;
        if (addLinesVM == null) return false;
        return addLinesVM.InsertAsSplitLines;
    }
}
