/*
 * Drives an interactive edit session in the active Revit document: GetFlags sets up the document
 * fields and session state, then keeps reading the current command id from the active UI document
 * and dispatching it until a handler reports the session is over. Most handlers set the command
 * back to CopyPlace and return false, which keeps the loop going. A CopyPlace pass places one
 * boundary candidate and saves intermediate data, each step in its own transaction. After the
 * loop, pending data is committed in a final transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class EditToolController2 : IFlagProvider
{
    /// <summary>
    /// Compared with the category id of the element a pick reference hits, to decide whether the
    /// pick landed on a topography element.
    /// </summary>
    private const long TopographyCategoryId = -2000055;

    private readonly ISelectionFilterFactory _selectionFilterFactory;
    private readonly IProfileEditor _profileEditor;
    private readonly ISettingsStore _settingsStore;
    private readonly IViewController _viewController;
    private readonly IGeometryOperations _geometryOperations;
    private readonly IPlaneCutter _planeCutter;
    private readonly IViewChangeManager _viewChangeManager;
    private readonly IToolViewController _toolViewController;
    private readonly IViewNavigator _viewNavigator;
    private readonly ISegmentManager _segmentManager;
    private readonly ICurveIndex _curveIndex;
    private readonly IAppHost _appHost;
    private readonly IPointFactory _pointFactory;
    private readonly IDocumentOpener _documentOpener;
    private readonly IToolContext _toolContext;
    private readonly IOptionsHolder _optionsHolder;
    /// <summary>
    /// Both document fields stay null until Initialise runs from GetFlags, and every transaction
    /// and pick helper below reads them, so none of those helpers may be called before that.
    /// </summary>
    private UIDocument _uiDocument;
    private Document _document;

    public EditToolController2(
        ISelectionFilterFactory selectionFilterFactory,
        IProfileEditor profileEditor,
        ISettingsStore settingsStore,
        IViewController viewController,
        IGeometryOperations geometryOperations,
        IPlaneCutter planeCutter,
        IViewChangeManager viewChangeManager,
        IToolViewController toolViewController,
        IViewNavigator viewNavigator,
        ISegmentManager segmentManager,
        ICurveIndex curveIndex,
        IAppHost appHost,
        IPointFactory pointFactory,
        IDocumentOpener documentOpener,
        IToolContext toolContext,
        IOptionsHolder optionsHolder)
    {
        _selectionFilterFactory = selectionFilterFactory;
        _profileEditor = profileEditor;
        _settingsStore = settingsStore;
        _viewController = viewController;
        _geometryOperations = geometryOperations;
        _planeCutter = planeCutter;
        _viewChangeManager = viewChangeManager;
        _toolViewController = toolViewController;
        _viewNavigator = viewNavigator;
        _segmentManager = segmentManager;
        _curveIndex = curveIndex;
        _appHost = appHost;
        _pointFactory = pointFactory;
        _documentOpener = documentOpener;
        _toolContext = toolContext;
        _optionsHolder = optionsHolder;
    }

    /// <summary>
    /// Initialise must come first because it fills the document fields and sets the CopyPlace
    /// command that the first pass of RunLoop reads.
    /// </summary>
    public (bool, bool) GetFlags(UIApplication application)
    {
        Initialise(application);
        return RunLoop();
    }

    /// <summary>
    /// The loop body is empty: all the work happens in the condition, which keeps calling
    /// ToolSpecificActions until it returns true. The first item of the result is always false; the
    /// second is true only when the tool status read after saving equals Saved.
    /// </summary>
    private (bool, bool) RunLoop()
    {
        do
        {

        } while (!ToolSpecificActions());

        // No SaveAll transaction is opened when the app host reports no data.
        if(!IsCopierDataEmpty())
            DataSave();

        var result = ServiceContainer.GetActiveUIDocument().GetToolStatus() == ToolStatus.Saved;
        return (false, result);
    }

    private bool IsCopierDataEmpty() => _appHost.IsDataEmpty();

    private void DataSave()
    {
        // Factories are reset inside a committed transaction and options are reset afterwards,
        // outside it; if Start or Commit throws, the finally block still disposes the transaction,
        // and Revit rolls back a started transaction that is disposed uncommitted.
        var boundariesTransaction = new Transaction(_document);
        try
        {
            boundariesTransaction.Start(Strings.TransactionNames.SaveAll);
            _geometryOperations.ResetAllFactories();
            boundariesTransaction.Commit();
        }
        finally
        {
            boundariesTransaction.Dispose();
        }
        _optionsHolder.ResetOptions();
    }

    /// <summary>
    /// Returning true ends RunLoop: DonePage, ElevationChanger, GeneralPage and any unlisted
    /// command end the session, while every other case returns false and keeps it running.
    /// </summary>
    private bool ToolSpecificActions()
    {
        switch (ServiceContainer.GetActiveUIDocument().GetCommandId())
        {
            case CommandId.CopyPlace:
                return CopyPlaceActions();
            case CommandId.SaveClose:
                return SaveCloseActions();
            case CommandId.Cancel:
                return CancelActions();
            case CommandId.DonePage:
                return true;
            case CommandId.ElevationChanger:
                return true;
            case CommandId.GeneralPage:
                return true;
            case CommandId.ChangeBoundary:
                CancelWithMessage();
                return false;
            case CommandId.RemoveBoundary:
                CancelWithOutMessage();
                return false;
            case CommandId.HookElevation:
                HookElevation();
                return false;
            default:
                return true;
        }
    }

    private void HookElevation()
    {
        _toolContext.ApplyState(CommandId.CopyPlace);
        _documentOpener.OpenDocument(_uiDocument);
    }

    private void CancelWithOutMessage()
    {
        ServiceContainer.GetLabelManager().RemoveOverrideLabel();
        ServiceContainer.GetActiveUIDocument().ApplyState(CommandId.CopyPlace);
    }

    private void CancelWithMessage()
    {
        // Calls OnIdle with zero and clears options before restoring CopyPlace, whereas
        // CancelWithOutMessage only removes the override label.
        _geometryOperations.OnIdle(0d);
        _optionsHolder.ResetOptions();
        ServiceContainer.GetActiveUIDocument().ApplyState(CommandId.CopyPlace);
    }

    private bool CancelActions()
    {
        _viewController.CancelSession();
        ServiceContainer.GetActiveUIDocument().ApplyState(CommandId.CopyPlace);
        return false;
    }

    private bool SaveCloseActions()
    {
        // The command is reset to CopyPlace before the view controller saves and stops, so the
        // next loop pass sees CopyPlace rather than SaveClose again.
        ServiceContainer.GetActiveUIDocument().ApplyState(CommandId.CopyPlace);
        _viewController.SaveAndStop();
        return false;
    }

    private bool CopyPlaceActions()
    {
        // A null point returns false, so the loop runs another pass instead of ending the session.
        var point = GetPoint();
        if (point == null)
            return false;

        CopyPlaceAction(point);
        return false;
    }

    private void CopyPlaceAction(XYZ point)
    {
        if (!_segmentManager.ValidatePointForBoundaryPoint(point))
            return;

        // The candidate is created and committed in its own transaction, then handed to the
        // profile editor as a one-item list; after that, intermediate curve data is saved in a
        // second transaction before the view is shown.
        var candidate = GetTopoBoundary(point);
        _profileEditor.HandlePointRemoval((IList<IProfilePoint>)new List<IProfilePoint> {candidate});
        DataSaverForIntermediat();
        _viewController.ShowView();
    }

    private void DataSaverForIntermediat()
    {
        var transaction = new Transaction(_document);
        try
        {
            transaction.Start(Strings.TransactionNames.SaveAll);
            _curveIndex.SaveIntermediate();
            transaction.Commit();
        }
        finally
        {
            transaction.Dispose();
        }
    }

    private IProfilePoint GetTopoBoundary(XYZ point)
    {
        var transaction = new Transaction(_document);
        try
        {
            transaction.Start(Strings.TransactionNames.TopographyBoundaryNames);
            var candidate = _pointFactory.CreateTopoBoundaryCandidate(_document, point, true);
            transaction.Commit();
            return candidate;
        }
        finally
        {
            transaction.Dispose();
        }
    }

    /// <summary>
    /// A hit on a topography-category element is projected onto the stored-elevation plane along
    /// the view direction; any other hit, including one with no element, keeps its X and Y and only
    /// has its Z adjusted.
    /// </summary>
    private XYZ GetJsonCorrectedPoint(Reference reference)
    {
        if (!IsViewTopography(reference))
            return GetReleventPoint(reference.GlobalPoint);

        return GetProjectedPoint(reference.GlobalPoint);
    }

    private XYZ GetProjectedPoint(XYZ point)
    {
        var elevation = _settingsStore.GetDoubleValue();
        if (!elevation.HasValue)
            return point;

        var xyz = new XYZ(0, 0, elevation.Value);

        // The horizontal plane through the stored elevation is set first, so the projection below
        // lands on it.
        _planeCutter.CreatePlane(XYZ.BasisZ, xyz);

        return _planeCutter.ProjectOnPlane(point, _uiDocument.ActiveGraphicalView.ViewDirection);
    }

    private XYZ GetReleventPoint(XYZ point)
    {
        var elevation = _settingsStore.GetDoubleValue();
        if (!elevation.HasValue)
            return point;

        // Relative adds the stored value to the hit's Z, and any other type replaces Z: with a
        // stored 2.0 and a hit at Z 5.0, Relative gives 7.0 and otherwise 2.0.
        var z = _settingsStore.GetElevationType().Equals(ElevationType.Relative) 
            ? elevation.Value + point.Z
            : elevation.Value;

        return new XYZ(point.X, point.Y, z);
    }

    private bool IsViewTopography(Reference reference)
    {
        var hitElement = _document.GetElement(reference);
        // A reference whose element or category is null counts as not topography.
        return hitElement?.Category?.Id.Equals(new ElementId(TopographyCategoryId)) ?? false;
    }

    private void Initialise(UIApplication application)
    {
        _uiDocument = application.ActiveUIDocument;
        _document = application.ActiveUIDocument.Document;

        // Sets the pick state, the active status and the CopyPlace command so the first RunLoop
        // pass takes the CopyPlace branch; geometry operations are initialised before OnIdle is
        // called, and the segment manager commit runs last.
        ServiceContainer.GetActiveUIDocument().ApplyState(PickState.EventPosition);
        ServiceContainer.GetActiveUIDocument().ApplyState(ToolStatus.Active);
        ServiceContainer.GetActiveUIDocument().ApplyState(CommandId.CopyPlace);

        _geometryOperations.Initialize(application);
        _geometryOperations.OnIdle(0d);

        _segmentManager.Commit();
    }
}
