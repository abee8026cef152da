/*
 * Runs a point-placing session driven by a shared command value in ServiceLocator's version
 * handler. GetPairState(app) resets that shared state and then loops. Each pass reads
 * CurrentCommand and runs the matching action; for most commands it then sets the value back to
 * SeparateLines, so the next pass picks another point. Each picked point becomes a marker that is
 * committed through _newPointsCommitter and counted, and GetPairState() reports that count. When
 * the loop ends, options are applied once more in a transaction.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
using Common = UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class PlacementCommandRunner : IPairStateProvider
{
    private readonly ISelectionFilterFactory _selectionFilterFactory;
    private readonly ITopoPointEditor _newPointsCommitter;
    private readonly IPropertyBinder _propertyBinder;
    private readonly IEditCommandRunner _editCommandRunner;
    private readonly IToolEventHandler _toolEventHandler;
    private readonly IPlaneConsumer _planeConsumer;
    private readonly IViewChangeManager _viewChangeManager;
    private readonly IPanelHost _panelHost;
    private UIDocument _uiDocument;
    private Document _document;
    private int _elevationPointsCreated;
    private readonly IDocumentOperator _documentOperator;

    public PlacementCommandRunner(ISelectionFilterFactory selectionFilterFactory, ITopoPointEditor newPointsCommitter, IPropertyBinder propertyBinder, IEditCommandRunner editCommandRunner, IToolEventHandler toolEventHandler, IPlaneConsumer planeConsumer, IViewChangeManager viewChangeManager, IPanelHost panelHost, IDocumentOperator documentOperator)
    {
        _selectionFilterFactory = selectionFilterFactory;
        _newPointsCommitter = newPointsCommitter;
        _propertyBinder = propertyBinder;
        _editCommandRunner = editCommandRunner;
        _toolEventHandler = toolEventHandler;
        _planeConsumer = planeConsumer;
        _viewChangeManager = viewChangeManager;
        _panelHost = panelHost;
        _documentOperator = documentOperator;
    }

    /// <summary>
    /// The first item is always false; the second is true only when the shared ElevationMode is
    /// Continue after the loop ends.
    /// </summary>
    public (bool, bool) GetPairState(UIApplication app)
    {
        InitializeValues(app);
        return SeparateLines();
    }

    public int GetPairState()
    {
        return _elevationPointsCreated;
    }

    private (bool, bool) SeparateLines()
    {
        // All the work happens inside IsNewPoint; this loop only repeats the call.
        while (!IsNewPoint())
            ;
        CommitNewPoints();
        return (false, ServiceLocator.GetVersionHandler().ElevationMode.Equals(ElevationMode.Continue));
    }

    private void CommitNewPoints()
    {
        using (var transaction = new Transaction(_document))
        {
            // This runs on every exit from the loop, including Cancel and Escape, not only Finish.
            transaction.Start(Common.LocalizationString.SeparateLines);
            _toolEventHandler.ApplyOptions();
            transaction.Commit();
        }
    }

    /// <summary>
    /// Returns true to end the loop. Only Finish, Cancel, Escape and values with no case do so;
    /// every other branch runs its action and returns false.
    /// </summary>
    private bool IsNewPoint()
    {
        switch (ServiceLocator.GetVersionHandler().CurrentCommand)
        {
            case CommandId.SeparateLines:
                return ShowCommand();
            case CommandId.TakeElevation:
                return TakeElevationCommand();
            case CommandId.VerticalObstacleIntersection:
                return VerticalObstacle();
            case CommandId.Finish:
                return true;
            case CommandId.Cancel:
                return true;
            case CommandId.Escape:
                return true;
            case CommandId.AddAllIntersections:
                // These actions run and then reset the command to SeparateLines, so the next pass
                // goes back to picking points.
                AddAllIntersectionsType();
                return false;
            case CommandId.ConvertToStandard:
                ConvertToStandardCommand();
                return false;
            case CommandId.ExecuteOperation:
                ExecuteOperationCommand();
                return false;
            default:
                return true;
        }
    }

    private void ExecuteOperationCommand()
    {
        ServiceLocator.GetVersionHandler().CurrentCommand = CommandId.SeparateLines;
        _documentOperator.ExecuteOperation(_uiDocument);
    }

    private void ConvertToStandardCommand()
    {
        ServiceLocator.GetSelectionState().Reset();
        ServiceLocator.GetVersionHandler().CurrentCommand = CommandId.SeparateLines;
    }

    private void AddAllIntersectionsType()
    {
        _toolEventHandler.ApplyOptions(0d);
        ServiceLocator.GetVersionHandler().CurrentCommand = CommandId.SeparateLines;
    }

    private bool VerticalObstacle()
    {
        _editCommandRunner.Abort();
        ServiceLocator.GetVersionHandler().CurrentCommand = CommandId.SeparateLines;
        return false;
    }

    private bool TakeElevationCommand()
    {
        _editCommandRunner.RunCommand();
        ServiceLocator.GetVersionHandler().CurrentCommand = CommandId.SeparateLines;
        return false;
    }

    private bool ShowCommand()
    {
        // A null point keeps the loop going without creating a marker or raising the count.
        var point = SelectPoint();
        if (point is null)
        {
            return false;
        }
        GetNewPoint(point);
        _elevationPointsCreated++;
        return false;
    }

    private void GetNewPoint(XYZ newPoint)
    {
        var marker = CreateNewSketchingPoint(newPoint);
        _newPointsCommitter.CommitPoints(new List<ITopoPoint> { marker });
    }

    /// <summary>
    /// The marker is built inside its own committed transaction, and the caller passes it to
    /// CommitPoints only after that transaction has closed.
    /// </summary>
    private ITopoPoint CreateNewSketchingPoint(XYZ newPoint)
    {
        using (var transaction = new Transaction(_document))
        {
            transaction.Start(Common.LocalizationString.SeparateLines);
            var marker = new TopoPointMarker(_document, newPoint);
            transaction.Commit();
            return marker;
        }
    }

    /// <summary>
    /// Points on elements of the matched category are projected along the view direction onto a
    /// horizontal plane at the limit elevation. All other points get the elevation applied to their
    /// Z.
    /// </summary>
    private XYZ GetPointFromReference(Reference reference)
    {
        if (!IsCategoryMatch(reference))
        {
            return ApplyElevation(reference.GlobalPoint);
        }
        return ProjectOnElevationPlane(reference.GlobalPoint);
    }

    private XYZ ProjectOnElevationPlane(XYZ point)
    {
        var elevation = _propertyBinder.GetLimit();
        // With no limit, the point is returned unchanged.
        if (!elevation.HasValue)
        {
            return point;
        }
        var origin = new XYZ(0, 0, elevation.Value);
        _planeConsumer.SetPlane(XYZ.BasisZ, origin);
        return _planeConsumer.Project(point, _uiDocument.ActiveGraphicalView.ViewDirection);
    }

    private XYZ ApplyElevation(XYZ point)
    {
        var elevation = _propertyBinder.GetLimit();
        if (!elevation.HasValue)
        {
            return point;
        }
        // Relative adds the limit to the picked Z, while other types replace it: with a limit of 5
        // and a Z of 2, Relative gives 7 and any other type gives 5.
        var z = _propertyBinder.GetElevationType().Equals(ElevationType.Relative) ? elevation.Value + point.Z : elevation.Value;
        return new XYZ(point.X, point.Y, z);
    }

    private bool IsCategoryMatch(Reference reference)
    {
        // A missing element or category yields null, which counts as no match.
        var isMatch = _document.GetElement(reference)?.Category?.Id.Equals(new ElementId(-2000055));
        return isMatch.GetValueOrDefault();
    }

    private void InitializeValues(UIApplication app)
    {
        _uiDocument = app.ActiveUIDocument;
        _document = app.ActiveUIDocument.Document;
        // Each session starts with zero points and in SeparateLines, so the first pass of the loop
        // picks a point.
        _elevationPointsCreated = 0;
        ServiceLocator.GetVersionHandler().SelectionType = CacheStore.Enabled;
        ServiceLocator.GetVersionHandler().ElevationMode = ElevationMode.ThinCurve;
        ServiceLocator.GetVersionHandler().CurrentCommand = CommandId.SeparateLines;
        _toolEventHandler.ApplyOptions(app);
        _toolEventHandler.ApplyOptions(0d);
    }
}
