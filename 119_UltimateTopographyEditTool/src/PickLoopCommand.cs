/*
 * Runs an interactive loop in which the user picks points on a surface, which are passed to a
 * placement tool; afterwards it decides whether to hand over to another mode. Shutdown sets up the
 * UI objects and begins placement. Each pass of IsNeedStop then sets the wait state, shows a
 * preview filter and picks one point, adjusted by the height settings. When a pick ends in an
 * exception, the current mode and the number of placed points decide whether to undo, finish or
 * stop. Afterwards the caller reads IsContinued and ChangedMode, and GetResultCurveEdges returns
 * the resulting path.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class PickLoopCommand : IShutdown
{
    private readonly ISelectionFilterFactory _selectionFilterFactory;
    private readonly IProfileEditor _profileEditor;
    private readonly ISettingsStore _settingsStore;
    private readonly IPlacementTool _generalPath;
    private readonly IToolContext _project;
    private readonly IEditFilter _editFilter;
    private readonly IInitializer2 _initializer;
    private Document _document;
    private Selection _selection;
    private UIDocument _uiDocument;
    /// <summary>
    /// Set to false at the start of every Shutdown, and set to true only when the command switches
    /// to ObjectAreaCorrection.
    /// </summary>
    private bool _isContinued;
    /// <summary>
    /// Not reset by Shutdown, so it is meaningful only while IsContinued is true.
    /// </summary>
    private CommandId _changedMode;
    private UIApplication _uiApplication;

    public PickLoopCommand(ISelectionFilterFactory selectionFilterFactory, IProfileEditor profileEditor, ISettingsStore settingsStore,
        IPlacementTool generalPath, IToolContext project, IEditFilter editFilter, IInitializer2 initializer)
    {
        _selectionFilterFactory = selectionFilterFactory;
        _profileEditor = profileEditor;
        _settingsStore = settingsStore;
        _generalPath = generalPath;
        _project = project;
        _editFilter = editFilter;
        _initializer = initializer;
    }

    public bool IsContinued => _isContinued;

    public CommandId ChangedMode => _changedMode;

    public void Shutdown(UIApplication uiApplication)
    {
        InitializeProperties(uiApplication);
        Process();
    }

    public IList<Curve> GetResultCurveEdges() => _generalPath.GetGeneralPathPolyCurve();

    private void Process()
    {
        // All the work happens inside IsNeedStop: each call handles one pick, and the loop ends
        // once it returns true.
        while (!IsNeedStop())
        {
        }

        write();
    }

    private void write()
    {
        // When the active document is in any of these modes, the hand-over is skipped entirely.
        if (new List<CommandId> { CommandId.NewTopo, CommandId.ObjectAreaCorrection, CommandId.CalculateByFormula, CommandId.ByTypicalHouse }
            .Contains(ServiceContainer.GetActiveUIDocument().Mode))
        {
            return;
        }

        if (!_generalPath.GetGeneralPathPolyCurve().Any())
        {
            return;
        }

        if (!_editFilter.IsLineSameTypeAsFloorType(global::Controls.SelectedElementKind.Line))
        {
            return;
        }

        // The mode is read before ApplyState replaces it, so ChangedMode holds the mode that was
        // active when picking ended.
        var a = _project.Mode;
        _project.ApplyState(CommandId.ObjectAreaCorrection);

        _isContinued = true;
        _changedMode = a;
    }

    private bool IsNeedStop()
    {
        try
        {
            var elementId = _profileEditor.GetSurfaceId();
            // Setting TerminationWait before the pick lets the catch block tell an interrupted
            // pick in this state from one that ended in another mode.
            _project.ApplyState(CommandId.TerminationWait);

            var filterSettings = new FilterSettings();
            filterSettings.SetEnabled(false);
            _initializer.PrepareShortcuts(_uiApplication, filterSettings);

            var selectionFilter = _selectionFilterFactory.Create(_uiDocument, elementId);
            (selectionFilter as MeshPreviewSelectionFilter).CreatePreviewShape();

            // PickObject throws when the user cancels, which is the normal way out of picking and
            // leads into the catch block.
            var reference = _selection.PickObject(ObjectType.PointOnElement, selectionFilter);
            
            var xYz = GetResultTopoPickUp(reference);

            _generalPath.PlacePoint(xYz);
            // A successful pick keeps the loop running.
            return false;
        }
        catch
        {
            if (_project.Mode.Equals(CommandId.TerminationWait))
            {
                // With no points placed, the tool returns to the default mode and the loop stops.
                // With one point, that point is removed and picking continues.
                switch (_generalPath.Count)
                {
                    case 0:
                        _project.ApplyState(CommandId.DEFAULT);
                        _project.MainMode = MainMode.Start;
                        return true;

                    case 1:
                        _generalPath.CancelLastCoord();
                        return false;
                }

                // With two or more points, spline drawing cancels the placement and any other
                // curve kind finishes it; picking continues either way.
                if (_settingsStore.GetCurveKind().Equals(UltimateTopographyEditTool.Common.EnumsNS.SplitLineDrawMode.Spline))
                {
                    _generalPath.CancelPlacement();
                    return false;
                }
                _generalPath.FinishPlacement();
                return false;
            }
            if (_project.Mode.Equals(CommandId.StartWait))
            {
                _generalPath.FinishPlacement();
                return false;
            }
        }
        finally
        {
            // Runs after every pass, including those that return from the try or catch block.
            _initializer.Stop();
        }

        // Reached only when the mode is neither TerminationWait nor StartWait after an exception.
        return true;
    }

    private XYZ GetResultTopoPickUp(Reference reference)
    {
        var pickedPointPosition = reference.GlobalPoint;

        // A reference without a global point yields null, which is still passed on to PlacePoint.
        return pickedPointPosition == null ? null : GetResultTopoPickUp(pickedPointPosition);
    }

    private XYZ GetResultTopoPickUp(XYZ pickedPointPosition)
    {
        var relativeHeight = _settingsStore.GetPointHeight();

        if (!relativeHeight.HasValue)
        {
            return pickedPointPosition;
        }

        // In relative mode the stored height is added to the picked Z; otherwise it replaces Z.
        // Example: a height of 1.5 with a pick at Z 10 gives 11.5 or 1.5, and X and Y are kept.
        var resultZ = _settingsStore.GetElevationLevel().Equals(ElevationType.Relative) ? relativeHeight.Value + pickedPointPosition.Z : relativeHeight.Value;

        return new XYZ(pickedPointPosition.X, pickedPointPosition.Y, resultZ);
    }

    private void InitializeProperties(UIApplication uiApplication)
    {
        _uiApplication = uiApplication;
        _document = uiApplication.ActiveUIDocument.Document;
        _selection = uiApplication.ActiveUIDocument.Selection;
        _uiDocument = uiApplication.ActiveUIDocument;

        // Placement begins here, once per Shutdown, before the first pick.
        _generalPath.Begin(_uiDocument);
        _isContinued = false;
    }
}
