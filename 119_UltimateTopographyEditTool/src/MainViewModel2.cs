/*
 * Acts as the one settings hub behind a tool window with several modes: it builds one or two
 * helper view models per mode from the document's saved session state, then answers typed get and
 * set calls by looking up the helper for a mode. LoadSettings must run first, since until then the
 * mode table is null and every accessor falls back to a default. BuildToolState reverses the load,
 * collecting each mode's current values into a new SessionState for saving. A ViewActivating
 * subscription made on load keeps the specify-surface panel's enabled flag and context in step
 * with the active view; RemoveGeneralUTCommands drops it.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.InsertMidPoints.Up;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class MainViewModel2 : ISettingsStore
{
    /// <summary>
    /// Source of the per-document SessionState read in LoadSettings.
    /// </summary>
    private readonly IArtifactStore _artifactStore;
    /// <summary>
    /// Maps each mode to a pair of helpers typed as object, so every accessor must pattern-match
    /// the slot it needs. Item1 holds mode-specific settings. Item2 is read only for Start and
    /// PickPoints, which both hold the same SpecifySurfaceViewModel. Null until LoadSettings runs.
    /// </summary>
    private Dictionary<MainMode, (object, object)> _innerUtilities;
    private Document _document;
    private UIApplication _uiApplication;

    public MainViewModel2(IArtifactStore artifactStore)
    {
        _artifactStore = artifactStore;
    }

    /// <summary>
    /// Returns (null, null) both before LoadSettings and for a mode with no entry. Every typed
    /// accessor below then fails its type check and returns its own fallback. For example, before
    /// loading, GetIsMultiple gives false and GetAdditionalPointsElevationType gives
    /// InternalOrigin.
    /// </summary>
    public (object, object) GetSetting(MainMode mainMode)
    {
        if (_innerUtilities is null)
        {
            return default;
        }

        return _innerUtilities.ContainsKey(mainMode) ? _innerUtilities[mainMode] : default;
    }

    /// <summary>
    /// The UIApplication and document are stored first so later steps, including
    /// RemoveGeneralUTCommands, can use them. Each slice of the loaded session state seeds the view
    /// model for its mode.
    /// </summary>
    public void LoadSettings(UIApplication applicationInterface)
    {
        _uiApplication = applicationInterface;
        _document = applicationInterface.ActiveUIDocument.Document;

        UndoRedoViewModel.ResetInstance();

        // Reads the active document again rather than using _document, so both refer to the same
        // document only if it has not changed in between.
        var sessionState = GetSessionState(applicationInterface);
        // One instance is shared by Start, PickPoints and EditSketch, so SetBoolValue (through
        // PickPoints) and the view-activation handler (through Start) change the same object.
        var specifySurfaceViewModel = new SpecifySurfaceViewModel();
        var elevationTypeEditor = new ElevationTypeEditor(_document, sessionState.GetCoreData());

        var insertMidPointsViewModel = new InsertMidPointsViewModel();

        var addLinesViewModel = new AddLinesViewModel(sessionState.GetLineStyles());
        var contourEditViewModel = new ContourEditViewModel(_document, sessionState.GetLayers());
        var splitLineViewModel = new SplitLineViewModel(_document, sessionState.GetPatterns());
        var interiorPointsViewModel = new InteriorPointsViewModel();
        var notifyingModel = new NotifyingModel(_uiApplication);

        // Replaces any earlier table whole. Several modes put one object in both slots. EditSketch
        // has a null Item1, so every Item1 lookup for it misses.
        _innerUtilities =
            new Dictionary<MainMode, (object, object)>
            {
                { MainMode.Start, (notifyingModel, specifySurfaceViewModel) },
                { MainMode.PickPoints, (new PointElevationViewModel(_document, sessionState.GetColors()), specifySurfaceViewModel) },
                { MainMode.AddPoints, (new ElevationViewModel(_document, sessionState.GetOptions()), new ImportListViewModel()) },
                { MainMode.AddFace, (new ElevationViewModel2(_document, sessionState.GetViews()), new PointCommandsViewModel()) },
                { MainMode.SlopePath, (elevationTypeEditor, elevationTypeEditor) },
                { MainMode.InsertMidPoints, (insertMidPointsViewModel, insertMidPointsViewModel) },
                { MainMode.SurfaceFromEdge, (contourEditViewModel, contourEditViewModel) },
                { MainMode.AddLines, (addLinesViewModel, addLinesViewModel) },
                { MainMode.MatchReferenceSurface, (new OffsetViewModel(_document), new ObservableModel()) },
                { MainMode.SplitLine, (splitLineViewModel, splitLineViewModel) },
                { MainMode.Simplify, (interiorPointsViewModel, interiorPointsViewModel) },
                { MainMode.EditSketch, (default, specifySurfaceViewModel) },
            };

        // Each call to LoadSettings adds another subscription, and RemoveGeneralUTCommands removes
        // one per call.
        applicationInterface.ViewActivating += CheckSettOperationAfterViewRender;
    }

    private SessionState GetSessionState(UIApplication applicationInterface)
    {
        return _artifactStore.GetArtifacts(applicationInterface.ActiveUIDocument.Document);
    }

    /// <summary>
    /// Runs when a view is about to become active. It first updates the enabled flag from the
    /// incoming view, then refreshes the context only if the specify-surface region command is
    /// current.
    /// </summary>
    private void CheckSettOperationAfterViewRender(object sender, ViewActivatingEventArgs e)
    {
        UpdateSpecifySurfaceEnabled(e);
        RefreshSpecifySurfaceContext();
    }

    private void RefreshSpecifySurfaceContext()
    {
        // Signals a context change only while the specify-surface region command is active; in any
        // other command the view switch is not passed on.
        if (!ServiceContainer.GetActiveUIDocument().GetCurrentCommand().Equals(CommandId.SpecifySurfaceRegionContext))
        {
            return;
        }

        ServiceContainer.GetContextManager().NotifyContextChanged();
    }

    private void UpdateSpecifySurfaceEnabled(ViewActivatingEventArgs e)
    {
        // Does nothing before LoadSettings, because the Start lookup then yields null.
        if (GetSetting(MainMode.Start).Item2 is not SpecifySurfaceViewModel specifySurfaceViewModel)
        {
            return;
        }

        var activatedView = e.NewActiveView;
        // The flag is computed from e.NewActiveView, not the view being left, so the panel matches
        // the view the user is switching to.
        specifySurfaceViewModel.IsSpecifySurfaceEnabled = ServiceContainer.GetViewValidator().IsSpecifySurfaceAllowed(activatedView);
    }

    public void SetNullableDouble(double? basePointNumber)
    {
        if (GetSetting(MainMode.PickPoints).Item1 is not PointElevationViewModel pickPointUtility)
        {
            return;
        }

        pickPointUtility.SetPointElevation(basePointNumber);
    }

    public void SetString(string numberOfPoints)
    {
        if (GetSetting(MainMode.PickPoints).Item1 is not PointElevationViewModel pickPointUtility)
        {
            return;
        }

        pickPointUtility.NumberOfPoints = numberOfPoints;
    }

    public double? GetBasePointNumber()
    {
        if (GetSetting(MainMode.PickPoints).Item1 is not PointElevationViewModel pickPointUtility)
        {
            return default;
        }

        return pickPointUtility.GetAddedElevationValue();
    }

    public double? GetPickPointsElevation()
    {
        if (GetSetting(MainMode.PickPoints).Item1 is not PointElevationViewModel pickPointUtility)
        {
            return default;
        }

        return pickPointUtility.GetPointElevationValue();
    }

    public void ResetBasePointNumber()
    {
        if (GetSetting(MainMode.PickPoints).Item1 is not PointElevationViewModel pickPointUtility)
        {
            return;
        }

        pickPointUtility.ResetButtonStates();
    }

    public bool GetIsMultiple()
    {
        if (GetSetting(MainMode.PickPoints).Item1 is not PointElevationViewModel pickPointUtility)
        {
            return default;
        }

        return pickPointUtility.IsMultiple;
    }

    /// <summary>
    /// Uses `as` with a null-conditional call instead of a type pattern, but the effect is the
    /// same: nothing happens when the PickPoints helper is missing.
    /// </summary>
    public void SetBool(bool isMultiple)
    {
        var innerUtility = GetSetting(MainMode.PickPoints).Item1 as PointElevationViewModel;
        innerUtility?.SetMultipleVisibility(isMultiple);
    }

    /// <summary>
    /// Falls back to InternalOrigin when the AddPoints helper is missing.
    /// </summary>
    public ElevationType GetAdditionalPointsElevationType()
    {
        if (GetSetting(MainMode.AddPoints).Item1 is not ElevationViewModel addMultiplePointsHandler)
        {
            return ElevationType.InternalOrigin;
        }

        return addMultiplePointsHandler.SelectedItem.GetElevationType();
    }

    public double? GetAdditionalPointsElevationValue()
    {
        if (GetSetting(MainMode.AddPoints).Item1 is not ElevationViewModel operationsHandler)
        {
            return default;
        }

        return operationsHandler.ParseElevationValue();
    }

    /// <summary>
    /// Returns null, not a default object, when the AddFace helper is missing, so callers must
    /// check for null.
    /// </summary>
    public LayerDensity GetAddFaceOffsetParameters()
    {
        if (GetSetting(MainMode.AddFace).Item1 is not ElevationViewModel2 addFaceHandler)
        {
            return null;
        }

        return addFaceHandler.BuildFaceOffsetParams();
    }

    /// <summary>
    /// Reads and writes the editor's ArcCurve value; the setter below writes it the same way.
    /// </summary>
    public double? GetSlopePathRequestedAngle()
    {
        if (GetSetting(MainMode.SlopePath).Item1 is not ElevationTypeEditor line2ArcHandler)
        {
            return default;
        }

        return line2ArcHandler.ArcCurve;
    }

    public void SetSlopePathRequestedAngle(double requestedRentaVexAngle)
    {
        if (GetSetting(MainMode.SlopePath).Item1 is not ElevationTypeEditor line2ArcHandler)
        {
            return;
        }

        line2ArcHandler.ArcCurve = requestedRentaVexAngle;
    }

    public void SetPoints(IList<XYZ> curvesPath)
    {
        if (GetSetting(MainMode.SlopePath).Item1 is not ElevationTypeEditor line2ArcHandler)
        {
            return;
        }

        line2ArcHandler.SetFromPoints(curvesPath);
    }

    /// <summary>
    /// Passes the value to ApplyDelta instead of setting ArcCurve, so the editor decides how it is
    /// combined with its current state.
    /// </summary>
    public void SetDouble(double defaultAngle)
    {
        if (GetSetting(MainMode.SlopePath).Item1 is not ElevationTypeEditor line2ArcHandler)
        {
            return;
        }

        line2ArcHandler.ApplyDelta(defaultAngle);
    }

    /// <summary>
    /// Returns a height of 0 when the slope-path editor is missing, so a caller cannot tell that
    /// case apart from a real zero elevation.
    /// </summary>
    public double CalculateSlopePathHeight(double distance)
    {
        if (GetSetting(MainMode.SlopePath).Item1 is not ElevationTypeEditor line2ArcHandler)
        {
            return 0;
        }

        return line2ArcHandler.GetElevationAt(distance);
    }

    /// <summary>
    /// A missing helper yields (0, 0).
    /// </summary>
    public (int, double) GetInsertMidPointsPreviewProperties()
    {
        if (GetSetting(MainMode.InsertMidPoints).Item1 is not InsertMidPointsViewModel insertMidPointsViewModel)
        {
            return (0, 0);
        }

        return insertMidPointsViewModel.GetPreviewProperties();
    }

    public void SetDoubleValue(double requestedRentaVexAngle)
    {
        if (GetSetting(MainMode.InsertMidPoints).Item1 is not
            InsertMidPointsViewModel insertMidPointsViewModel)
        {
            return;
        }

        insertMidPointsViewModel.SetArcCurve(requestedRentaVexAngle);
    }

    public bool AreSurfaceContoursSelectable()
    {
        if (GetSetting(MainMode.SurfaceFromEdge).Item1 is not ContourEditViewModel pickFromEdgeHandler)
        {
            return false;
        }

        return pickFromEdgeHandler.AreContoursInTopoSelectable;
    }

    /// <summary>
    /// Defaults to Edge selection when the helper is missing.
    /// </summary>
    public UltimateTopographyEditTool.Common.EnumsNS.SurfaceFromEdgeSelectionMode GetPickFromEdgeEdgeSelection()
    {
        if (GetSetting(MainMode.SurfaceFromEdge).Item1 is not ContourEditViewModel pickFromEdgeHandler)
        {
            return UltimateTopographyEditTool.Common.EnumsNS.SurfaceFromEdgeSelectionMode.Edge;
        }

        return pickFromEdgeHandler.Option;
    }

    public bool GetSurfaceFromEdgeIsChain()
    {
        if (GetSetting(MainMode.SurfaceFromEdge).Item1 is not ContourEditViewModel pickFromEdgeHandler)
        {
            return false;
        }

        return pickFromEdgeHandler.IsChain;
    }

    public double GetSurfaceFromEdgeHeightOffset()
    {
        if (GetSetting(MainMode.SurfaceFromEdge).Item1 is not ContourEditViewModel pickFromEdgeHandler)
        {
            return 0;
        }

        return pickFromEdgeHandler.GetHeightOffsetValue();
    }

    /// <summary>
    /// Returns a fresh default definition rather than null when the AddLines helper is missing.
    /// </summary>
    public CurveOptionSettings GetRequestedLineOperationDefinition()
    {
        if (GetSetting(MainMode.AddLines).Item1 is not AddLinesViewModel lineOperationHandler)
        {
            return CurveOptionSettings.CreateDefault();
        }

        return lineOperationHandler.BuildAddLinesSettings();
    }

    public void SetInt(int numberOfLines)
    {
        if (GetSetting(MainMode.AddLines).Item1 is not AddLinesViewModel lineOperationHandler)
        {
            return;
        }

        lineOperationHandler.NumberOfLines = numberOfLines;
    }

    public void SetIntValue(int numberOfPoints)
    {
        if (GetSetting(MainMode.AddLines).Item1 is not AddLinesViewModel lineOperationHandler)
        {
            return;
        }

        lineOperationHandler.NumberOfPoints = numberOfPoints;
    }

    public void SetTolerance(double maxSurfaceDistance)
    {
        if (GetSetting(MainMode.AddFace).Item1 is not ElevationViewModel2 addFaceHandler)
        {
            return;
        }

        addFaceHandler.SetDensityValue(maxSurfaceDistance);
    }

    public void SetIntSetting(int density)
    {
        if (GetSetting(MainMode.InsertMidPoints).Item1 is not InsertMidPointsViewModel insertMidPointsViewModel)
        {
            return;
        }

        insertMidPointsViewModel.SetDensity(density);
    }

    /// <summary>
    /// Goes through PickPoints' Item2, the same SpecifySurfaceViewModel that Start holds.
    /// </summary>
    public void SetBoolValue(bool enabled)
    {
        if (GetSetting(MainMode.PickPoints).Item2 is not SpecifySurfaceViewModel specifySurfaceViewModel)
        {
            return;
        }

        specifySurfaceViewModel.IsGetConnectedPointsEnabled = enabled;
    }

    /// <summary>
    /// Only reads the current AddFaceMode and changes nothing. It falls back to WholeFace.
    /// </summary>
    public UltimateTopographyEditTool.Common.EnumsNS.AddFaceMode TrySetPickAndModifyFillDirection()
    {
        if (GetSetting(MainMode.AddFace).Item1 is not ElevationViewModel2 addFaceHandler)
        {
            return UltimateTopographyEditTool.Common.EnumsNS.AddFaceMode.WholeFace;
        }

        return addFaceHandler.AddFaceMode;
    }

    public void TryCancelPickConnected()
    {
        if (GetSetting(MainMode.Start).Item2 is not SpecifySurfaceViewModel specifySurfaceViewModel)
        {
            return;
        }

        specifySurfaceViewModel.ResetSpecifySurfaceLabel();
    }

    /// <summary>
    /// Rebuilds a SessionState from the live view models, filling seven slices in the same pairing
    /// LoadSettings used to read them (CoreData with SlopePath, Options with AddPoints, and so on).
    /// GetSlopePathSettings indexes the table directly, so this must not be called before
    /// LoadSettings.
    /// </summary>
    public SessionState BuildToolState()
    {
        var sessionState = new SessionState();

        sessionState.SetCoreData(GetSlopePathSettings());
        // This slice can be null, because GetAdditionalPointsSettings returns null when the
        // AddPoints helper is missing.
        sessionState.SetOptions(GetAdditionalPointsSettings());
        sessionState.SetColors(GetPickPointsSettings());
        sessionState.SetLineStyles(GetAddLinesSettings());
        sessionState.SetLayers(GetSurfaceFromEdgeSettings());
        sessionState.SetViews(GetAddFaceSettings());
        sessionState.SetPatterns(GetSplitLineSettings());

        return sessionState;
    }

    /// <summary>
    /// Each of these private getters returns its type's CreateDefault when the helper is missing,
    /// except GetAdditionalPointsSettings, which returns null.
    /// </summary>
    private SplitLineSettings GetSplitLineSettings()
    {
        return GetSetting(MainMode.SplitLine).Item1 is not SplitLineViewModel splitLineHandler
            ? SplitLineSettings.CreateDefault()
            : splitLineHandler.BuildSplitLineParameters();
    }

    private FaceElevationOptions GetAddFaceSettings()
    {
        return GetSetting(MainMode.AddFace).Item1 is not ElevationViewModel2 addFaceHandler
            ? FaceElevationOptions.CreateDefault()
            : addFaceHandler.BuildElevationSettings();
    }

    private ContourOptions GetSurfaceFromEdgeSettings()
    {
        return GetSetting(MainMode.SurfaceFromEdge).Item1 is not ContourEditViewModel pickFromEdgeHandler
            ? ContourOptions.CreateEdgeDefault()
            : pickFromEdgeHandler.ToSettings();
    }

    private AddLinesOptions GetAddLinesSettings()
    {
        return GetSetting(MainMode.AddLines).Item1 is not AddLinesViewModel lineOperationHandler
            ? AddLinesOptions.CreateDefault()
            : lineOperationHandler.GetSettings();
    }

    private ElevationSettings2 GetPickPointsSettings()
    {
        if (GetSetting(MainMode.PickPoints).Item1 is not PointElevationViewModel pickPointsViewModel)
        {
            return ElevationSettings2.CreateDefault();
        }

        return pickPointsViewModel.BuildElevationPoint();
    }

    private ElevationOrigin GetAdditionalPointsSettings()
    {
        if (GetSetting(MainMode.AddPoints).Item1 is not ElevationViewModel addMultiplePointsHandler)
        {
            return null;
        }

        return addMultiplePointsHandler.CreateElevationData();
    }

    /// <summary>
    /// Resets the slope-path editor rather than applying anything itself.
    /// </summary>
    public void ApplySlopePath()
    {
        if (GetSetting(MainMode.SlopePath).Item1 is not ElevationTypeEditor line2ArcHandler)
        {
            return;
        }

        line2ArcHandler.Reset();
    }

    /// <summary>
    /// Returns the handler's height offset, or 0 without a handler.
    /// </summary>
    public double GetReferenceSurfaceExtend()
    {
        if (GetSetting(MainMode.MatchReferenceSurface).Item1 is not OffsetViewModel matchReferenceSurfaceHandler)
        {
            return 0;
        }

        return matchReferenceSurfaceHandler.GetHeightOffset();
    }

    /// <summary>
    /// Combine is the fallback type.
    /// </summary>
    public UltimateTopographyEditTool.Common.EnumsNS.MatchReferenceSurfaceType GetMatchReferenceSurfaceSelectedReferenceSurfaceExtendHeight()
    {
        if (GetSetting(MainMode.MatchReferenceSurface).Item1 is not OffsetViewModel matchReferenceSurfaceMode)
        {
            return UltimateTopographyEditTool.Common.EnumsNS.MatchReferenceSurfaceType.Combine;
        }

        return matchReferenceSurfaceMode.Type;
    }

    public void SetCount(int pointsCount)
    {
        if (GetSetting(MainMode.MatchReferenceSurface).Item1 is not OffsetViewModel matchReferenceSurfaceHandler)
        {
            return;
        }

        matchReferenceSurfaceHandler.PointsCount = pointsCount;
    }

    /// <summary>
    /// Three outcomes: InternalOrigin with no helper, Relative whenever the mode is AlongSurface
    /// (the selected element is then ignored), otherwise the selected element's own elevation type.
    /// </summary>
    public ElevationType GetSplitLineSplitElevationTypeMode()
    {
        if (GetSetting(MainMode.SplitLine).Item1 is not SplitLineViewModel splitLinesHandler)
        {
            return ElevationType.InternalOrigin;
        }

        if (splitLinesHandler.SplitLineMode.Equals(UltimateTopographyEditTool.Common.EnumsNS.SplitLineMode.AlongSurface))
        {
            return ElevationType.Relative;
        }

        return splitLinesHandler.SelectedElevationTypeElement.GetElevationType();
    }

    public double? GetSplitLineValue()
    {
        if (GetSetting(MainMode.SplitLine).Item1 is not SplitLineViewModel splitLinesHandler)
        {
            return default;
        }

        return splitLinesHandler.GetCurrentOffset();
    }

    public UltimateTopographyEditTool.Common.EnumsNS.SplitLineDrawMode GetSplitLineDrawMode()
    {
        if (GetSetting(MainMode.SplitLine).Item1 is not SplitLineViewModel splitLinesHandler)
        {
            return UltimateTopographyEditTool.Common.EnumsNS.SplitLineDrawMode.Line;
        }

        return splitLinesHandler.SplitLineDrawMode;
    }

    /// <summary>
    /// Passes the value to SetInteriorPointsCount on the Simplify helper.
    /// </summary>
    public void SetIndex(int tolerance)
    {
        if (GetSetting(MainMode.Simplify).Item1 is not InteriorPointsViewModel simplifyHandler)
        {
            return;
        }

        simplifyHandler.SetInteriorPointsCount(tolerance);
    }

    /// <summary>
    /// Returns 0 without a helper, otherwise the fraction reported by GetPercentageFraction.
    /// </summary>
    public double GetSimplifyTolerance()
    {
        if (GetSetting(MainMode.Simplify).Item1 is not InteriorPointsViewModel simplifyHandler)
        {
            return 0;
        }

        return simplifyHandler.GetPercentageFraction();
    }

    public void TryRemovePickFromCadBoundaries()
    {
        if (GetSetting(MainMode.PickPoints).Item1 is not PointElevationViewModel pickPointUtility)
        {
            return;
        }

        pickPointUtility.TryTearDownContourPath();
    }

    public void SetFlag(bool isEnabled)
    {
        if (GetSetting(MainMode.PickPoints).Item1 is not PointElevationViewModel pickPointUtility)
        {
            return;
        }

        pickPointUtility.SetSplitLinesVisibility(isEnabled);
    }

    public void SetMode(UltimateTopographyEditTool.Common.EnumsNS.AddLineSelectionCadMode lineOperationDefinition)
    {
        if (GetSetting(MainMode.AddLines).Item1 is not AddLinesViewModel lineOperationHandler)
        {
            return;
        }

        lineOperationHandler.CadSelectionMode = lineOperationDefinition;
    }

    /// <summary>
    /// Falls back to Ini when the AddLines helper is missing.
    /// </summary>
    public UltimateTopographyEditTool.Common.EnumsNS.AddLineSelectionCadMode GetLineOperationDefinition()
    {
        if (GetSetting(MainMode.AddLines).Item1 is not AddLinesViewModel lineOperationHandler)
        {
            return UltimateTopographyEditTool.Common.EnumsNS.AddLineSelectionCadMode.Ini;
        }

        return lineOperationHandler.CadSelectionMode;
    }

    public void SetStringValue(string cadFileName)
    {
        if (GetSetting(MainMode.AddLines).Item1 is not AddLinesViewModel lineOperationHandler)
        {
            return;
        }

        lineOperationHandler.CadFileName = cadFileName;
    }

    public bool AreAddLinesSplit()
    {
        if (GetSetting(MainMode.AddLines).Item1 is not AddLinesViewModel lineOperationHandler)
        {
            return false;
        }

        return lineOperationHandler.InsertAsSplitLines;
    }

    /// <summary>
    /// The null check lets this run safely before LoadSettings has stored an application. It
    /// removes one ViewActivating subscription.
    /// </summary>
    public void RemoveGeneralUTCommands()
    {
        if (_uiApplication is null)
        {
            return;
        }

        _uiApplication.ViewActivating -= CheckSettOperationAfterViewRender;
    }

    /// <summary>
    /// Unlike the other getters, this indexes the table directly, so it needs LoadSettings to have
    /// run. A wrong type or a null editor still yields CreateDefault through the null-coalescing
    /// fallback.
    /// </summary>
    private ElevationSettings3 GetSlopePathSettings()
    {
        return (_innerUtilities[MainMode.SlopePath].Item1 as ElevationTypeEditor)?.CreateSettings()
               ?? ElevationSettings3.CreateDefault();
    }
}
