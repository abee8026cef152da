/*
 * Lets the user round the corner between two picked line shapes, with either a circular arc or a
 * spline built through their intersection, and then trims both lines to meet it. AllowSelection
 * drives the whole run: two line picks, then either a typed radius or an interactive point pick
 * with a live preview, then a transaction that rewrites both line shapes. IsArcFillet is
 * re-checked at each stage, so the panel state picks the arc or spline path for the preview
 * drawer, the preview curves and the final curve. The computed fillet is kept in _curve, and
 * GetCurves reads it afterwards.
 */
using CurveDrawerNS.Entities.SelectionProviderNS;
using CurveDrawerNS.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Entities.MultilangManagerNS;
using static CurveDrawerNS.Entities.MultilangManagerNS.MultiLangKey;
using Line = Autodesk.Revit.DB.Line;
using Point = System.Drawing.Point;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveFilletCommand : IElementSelectionFilter
{
    /// <summary>
    /// Takes the document and the selection from the application and the services from the
    /// drawer's container.
    /// </summary>
    public CurveFilletCommand(UIApplication uiApplication)
    {
        // Every field is filled here from the application or the service locator. An application
        // without an active UI document throws at the next line.
        this._uiApp = uiApplication;
        this._selection = uiApplication.ActiveUIDocument.Selection;
        this._document = uiApplication.ActiveUIDocument.Document;
        this._selectionFilterFactory = ServiceLocator.Get<SelectionFilterFactory>();
        this._viewProjector = ServiceLocator.Get<IViewProjector>();
        this._pluginHost = ServiceLocator.Get<IPluginHost>();
        this._curveTypeSelector = ServiceLocator.Get<ICurveTypeSelector>();
        this._curveDrawerFactory = ServiceLocator.Get<CurveDrawerFactory>();
        this._directShapeManager = ServiceLocator.Get<IDirectShapeManager>();
        this._pointConverter = ServiceLocator.Get<IPointConverter>();
        this._localizedStrings = ServiceLocator.Get<ILocalizedStrings>();
        this._mouseHookService = ServiceLocator.Get<MouseHookService>();
        this._changeNotifier = ServiceLocator.Get<ChangeNotifier>();
        this._toggleState = ServiceLocator.Get<IToggleState>();
        this._translator = ServiceLocator.Get<IMultiLangTranslator>();
    }

    private readonly UIApplication _uiApp;
    /// <summary>
    /// This is the only mutable field. AllowSelection overwrites it on each run, and GetCurves
    /// returns it, so it can still be null or stale after a failed run.
    /// </summary>
    private Curve _curve;
    private readonly Selection _selection;
    private readonly Document _document;
    private readonly SelectionFilterFactory _selectionFilterFactory;
    private readonly IViewProjector _viewProjector;
    private readonly IPluginHost _pluginHost;
    private readonly ICurveTypeSelector _curveTypeSelector;
    private readonly CurveDrawerFactory _curveDrawerFactory;
    private readonly IDirectShapeManager _directShapeManager;
    private readonly IPointConverter _pointConverter;
    private readonly ILocalizedStrings _localizedStrings;
    private readonly MouseHookService _mouseHookService;
    private readonly ChangeNotifier _changeNotifier;
    private readonly IToggleState _toggleState;
    private readonly IMultiLangTranslator _translator;

    /// <summary>
    /// Any cancelled pick, a second pick of the same element, or a fillet that cannot be built
    /// returns false and leaves both lines unchanged. The lines are edited only through
    /// TrySetLinesBasedOnFillet.
    /// </summary>
    public bool AllowSelection(CurveEndpoint endpoint)
    {
        var ref1 = GetReferenceToLine(0);
        if (ref1 == null)
            return false;

        var ref2 = GetReferenceToLine(1);
        if (ref2 == null)
            return false;

        if (ref1.ElementId.Equals(ref2.ElementId))
            return false;

        var line1 = GetLine(ref1);
        var line2 = GetLine(ref2);

        // On the arc path, a radius typed in the host skips the interactive pick entirely. Without
        // one, the fillet passes through the projected picked point instead.
        if (IsArcFillet())
        {
            var inputedRadius = _pluginHost.GetRadiusValue();
            if (inputedRadius.HasValue)
            {
                // Only the fillet curve from the returned tuple is used here. A null curve means
                // the two lines cannot take an arc of that radius.
                var (_, _, filletCurve) = LineFilletCalculator.ComputeFillet(line1, line2, inputedRadius.Value);
                if (filletCurve == null)
                    return false;
                _curve = filletCurve;
                return TrySetLinesBasedOnFillet(ref1, ref2, _curve);
            }

            var pickedPoint = PickFilletPoint(line1, line2);
            if (pickedPoint == null)
                return false;

            var projectedPoint = _viewProjector.Project2(pickedPoint);
            _curve = new LineFilletCalculator(line1, line2, projectedPoint).Compute();
            if (_curve == null)
                return false;
            return TrySetLinesBasedOnFillet(ref1, ref2, _curve);
        }

        var alignmentPanel = _pluginHost?.Configure((Document)null, Plugin.Ultimate) as AlignmentPanelViewModel;
        if (alignmentPanel == null)
            return false;

        var pickedSplinePoint = PickFilletPoint(line1, line2);
        if (pickedSplinePoint == null)
            return false;

        var projectedSplinePoint = _viewProjector.Project2(pickedSplinePoint);
        if (projectedSplinePoint == null)
            return false;

        // Parallel lines have no intersection, so both trimmed lines come back null and _curve
        // stays null, which makes this method return false.
        var (trimmedLineOne, trimmedLineTwo) = SplitAtIntersection(line1, line2);
        _curve = null;
        if (trimmedLineOne != null && trimmedLineTwo != null)
        {
            // The spline is built through three points: the far end of line one, the intersection,
            // and the far end of line two.
            var points = new List<XYZ>()
                { trimmedLineOne.GetEndPoint(0), trimmedLineOne.GetEndPoint(1), trimmedLineTwo.GetEndPoint(1) };
            _curve = CurveBuilder.BuildCurve(points, alignmentPanel?.AlignmentToolsViewModel?.CurrentCurveSettings);
        }

        if (_curve == null)
            return false;
        return TrySetLinesBasedOnFillet(ref1, ref2, _curve);
    }

    /// <summary>
    /// Returns false only when a panel exists, its plugin is AlignmentTools, and the selected curve
    /// type is neither Arc nor Various. A missing AlignmentToolsViewModel makes both type checks
    /// count as not matching, so it also gives the spline path. Every other case, including no
    /// panel, gives the arc path.
    /// </summary>
    private bool IsArcFillet()
    {
        var alignmentPanel = _pluginHost?.Configure((Document)null, Plugin.Ultimate) as AlignmentPanelViewModel;
        if (alignmentPanel != null
            && alignmentPanel.Plugin.Equals(Plugin.AlignmentTools)
            && !(alignmentPanel.AlignmentToolsViewModel?.SelectedCurveType.Equals(AssociatedSpiralType.Arc)).GetValueOrDefault()
            && !(alignmentPanel.AlignmentToolsViewModel?.SelectedCurveType.Equals(AssociatedSpiralType.Various)).GetValueOrDefault())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Both line edits share one transaction, so they either commit together or roll back together.
    /// Any exception rolls back and returns false.
    /// </summary>
    private bool TrySetLinesBasedOnFillet(Reference firstReference, Reference secondReference, Curve fillet)
    {
        using (var transaction = new Transaction(_document))
        {
            transaction.Start(StringCache.Get(1629211365));
            try
            {
                var changes = new List<CurvesChangedArgs>();
                var line1 = GetLine(firstReference);
                var line2 = GetLine(secondReference);

                // The tangent at the fillet's start, negated, points back along line one away from
                // the arc. The endpoint with the largest parameter on that ray is the end of line
                // one that stays. For example, with an arc starting at (4,0) heading +X, the ray
                // points −X, so (0,0) beats (5,0) and line one becomes (0,0)–(4,0).
                var startDirection = fillet.ComputeDerivatives(fillet.GetEndParameter(0), false).BasisX.Negate();
                var startExtension = Line.CreateUnbound(fillet.GetEndPoint(0), startDirection);
                var farPointOnLine1 = new[] { line1.GetEndPoint(0), line1.GetEndPoint(1) }
                    .OrderBy(point => startExtension.Project(point).Parameter).LastOrDefault();
                var trimmedLine1 = Line.CreateBound(farPointOnLine1, fillet.GetEndPoint(0));
                trimmedLine1.SetGraphicsStyleId(line1.GraphicsStyleId);
                // The old curve is read through FindCurve before UpdateShape replaces it, so each
                // change record holds both the old and the new geometry.
                changes.Add(new CurvesChangedArgs(_directShapeManager.FindElement(firstReference), _directShapeManager.FindCurve(firstReference), trimmedLine1));
                _directShapeManager.UpdateShape(_document.GetElement(firstReference) as DirectShape, trimmedLine1);

                // At the fillet's end the tangent already points away from the arc along line two,
                // so it is not negated. Line two then runs from the fillet's end to its far
                // endpoint.
                var endDirection = fillet.ComputeDerivatives(fillet.GetEndParameter(1), false).BasisX;
                var endExtension = Line.CreateUnbound(fillet.GetEndPoint(1), endDirection);
                var farPointOnLine2 = new[] { line2.GetEndPoint(0), line2.GetEndPoint(1) }
                    .OrderBy(point => endExtension.Project(point).Parameter).LastOrDefault();
                var trimmedLine2 = Line.CreateBound(fillet.GetEndPoint(1), farPointOnLine2);
                trimmedLine2.SetGraphicsStyleId(line2.GraphicsStyleId);
                changes.Add(new CurvesChangedArgs(_directShapeManager.FindElement(secondReference), _directShapeManager.FindCurve(secondReference), trimmedLine2));
                _directShapeManager.UpdateShape(_document.GetElement(secondReference) as DirectShape, trimmedLine2);

                // Listeners are notified inside the transaction, before Commit.
                _changeNotifier.RaiseCurvesChanged(changes);
                transaction.Commit();
                return true;
            }
            catch
            {
                transaction.RollBack();
                return false;
            }
        }
    }

    private Line GetLine(Reference reference)
    {
        return _directShapeManager.FindCurve(reference) as Line;
    }

    /// <summary>
    /// The mouse-move handler previews the fillet while the cursor moves, before any click. The
    /// finally block undoes each setup step in reverse order even when the pick fails.
    /// </summary>
    private XYZ PickFilletPoint(Line firstLine, Line secondLine)
    {
        var drawer = CreateCurveShape();
        Action<Point> onMouseMove = point => UpdatePreviewByPickingPoint(point, drawer, firstLine, secondLine);
        try
        {
            _mouseHookService.Activate();
            _mouseHookService.PointChanged += onMouseMove;
            _localizedStrings.Reset();
            drawer.Activate();
            _toggleState.SetEnabled(_uiApp, false);
            return PickPointWithPreview(drawer, firstLine, secondLine);
        }
        catch
        {
            // Any exception from the pick loop, such as the user cancelling PickPoint, becomes a
            // null point, which callers treat as a cancelled fillet.
            return null;
        }
        finally
        {
            _toggleState.SetEnabled();
            _localizedStrings.Clear();
            _mouseHookService.PointChanged -= onMouseMove;
            _mouseHookService.Deactivate();
            drawer.Deactivate();
        }
    }

    /// <summary>
    /// Each pass resets the pick status before prompting. If the click left the status at Preview,
    /// the click only refreshes the preview and the loop asks again. Any other status ends the loop
    /// with that point.
    /// </summary>
    private XYZ PickPointWithPreview(CurveShape drawer, Line line1, Line line2)
    {
        while (true)
        {
            _curveTypeSelector.Apply(PickStatus.None);
            var prompt = _translator.Translate2(MsgDragArcRadius);
            var pickedPoint = _selection.PickPoint(prompt);
            if (!_curveTypeSelector.GetPickStatus().Equals(PickStatus.Preview))
                return pickedPoint;
            UpdatePreviewByPickingPoint(pickedPoint, drawer, line1, line2);
        }
    }

    private CurveShape CreateCurveShape()
    {
        // The preview drawer kind follows the same arc-or-spline choice as the final curve: Circle
        // for arcs, Hermite for splines.
        return IsArcFillet() ? _curveDrawerFactory.Create(_uiApp, EnvCurveType.Circle) : _curveDrawerFactory.Create(_uiApp, EnvCurveType.Hermite);
    }

    private void UpdatePreviewByPickingPoint(Point point, CurveShape drawer, Line line1, Line line2)
    {
        var pickedPoint = GetPointOnView(point);

        if (pickedPoint == null)
            return;
        UpdatePreviewByPickingPoint(pickedPoint, drawer, line1, line2);
    }

    /// <summary>
    /// CalculateSuitableCurves returns an empty list when nothing can be built. All on an empty
    /// list is true, so the preview is hidden in that case rather than redrawn.
    /// </summary>
    private void UpdatePreviewByPickingPoint(XYZ pickedPoint, CurveShape drawer, Line line1, Line line2)
    {
        var curves = CalculateSuitableCurves(pickedPoint, line1, line2);
        if (curves == null || curves.All(curve => curve is null))
        {
            drawer.SetGroupVisible(false);
            return;
        }

        drawer.SetGroupVisible(true);
        var offset = _pluginHost.GetOffsetValue();
        drawer.Regenerate(curves, offset);
        _changeNotifier.RaiseCurvesChanged(curves);
    }

    /// <summary>
    /// A true result from Configure(point) drops the point. Otherwise the screen point is converted
    /// to a view point, and a line through it along the view direction is handed to the projector
    /// for the model point.
    /// </summary>
    private XYZ GetPointOnView(Point point)
    {
        if (_pluginHost.Configure(point))
            return null;

        var viewPoint = _pointConverter.ConvertPoint(point);
        if (viewPoint == null)
            return null;

        var viewLine = Line.CreateUnbound(viewPoint, _uiApp.ActiveUIDocument.ActiveGraphicalView.ViewDirection);
        return _viewProjector.Project5(viewLine);
    }

    /// <summary>
    /// The result holds zero or one curve, because the null filter removes a failed build. On the
    /// spline path the picked point only triggers the rebuild; the curve comes from the lines
    /// alone.
    /// </summary>
    private IList<Curve> CalculateSuitableCurves(XYZ pickedPoint, Line line1, Line line2)
    {
        if (pickedPoint == null)
        {
            return new List<Curve>();
        }

        Curve curve = null;
        if (IsArcFillet())
        {
            curve = new LineFilletCalculator(line1, line2, pickedPoint).Compute();
        }
        else
        {
            var alignmentPanel = _pluginHost?.Configure((Document)null, Plugin.Ultimate) as AlignmentPanelViewModel;
            if (alignmentPanel == null)
                return new List<Curve>();

            var (trimmedLineOne, trimmedLineTwo) = SplitAtIntersection(line1, line2);
            if (trimmedLineOne != null && trimmedLineTwo != null)
            {
                var points = new List<XYZ>()
                    { trimmedLineOne.GetEndPoint(0), trimmedLineOne.GetEndPoint(1), trimmedLineTwo.GetEndPoint(1) };
                curve = CurveBuilder.BuildCurve(points, alignmentPanel?.AlignmentToolsViewModel?.CurrentCurveSettings);
            }
        }

        return new List<Curve>() { curve }.Where(item => !(item is null)).ToList();
    }

    /// <summary>
    /// Both lines are extended to unbound lines, so a corner is found even when the segments do not
    /// reach each other. Parallel lines yield no intersection and a (null, null) result.
    /// </summary>
    protected (Line, Line) SplitAtIntersection(Line line1, Line line2)
    {
        var firstUnboundLine = Line.CreateUnbound(line1.Origin, line1.Direction);
        var secondUnboundLine = Line.CreateUnbound(line2.Origin, line2.Direction);
        var intersectionPoint = CurveIntersector.GetIntersections(firstUnboundLine, secondUnboundLine).FirstOrDefault();

        if (intersectionPoint == null)
            return default;
        // Sorting by distance ascending and taking the last entry picks the endpoint farthest from
        // the intersection, for both lines. For example, line one (0,0)–(4,0) and line two
        // (6,1)–(6,5) meet at (6,0). That gives (0,0)–(6,0) and (6,0)–(6,5).
        var minPointBasedOnLine1 = new[] { 0, 1 }
            .Select(line1.GetEndPoint).OrderBy(point => point.DistanceTo(intersectionPoint)).LastOrDefault();
        var maxPointBasedOnLine2 = new[] { 0, 1 }
            .Select(line2.GetEndPoint).OrderBy(point => point.DistanceTo(intersectionPoint)).LastOrDefault();
        var trimmedLine1 = Line.CreateBound(minPointBasedOnLine1, intersectionPoint);
        var trimmedLine2 = Line.CreateBound(intersectionPoint, maxPointBasedOnLine2);
        return (trimmedLine1, trimmedLine2);
    }

    private Reference GetReferenceToLine(int idx)
    {
        // Index 0 prompts for the first line; any other index prompts for the second.
        var prompt = idx == 0 ? _translator.Translate2(MsgSelectFirstLine) : _translator.Translate2(MsgSelectSecondLine);
        try
        {
            _localizedStrings.Reset();
            return _selection.PickObject(ObjectType.Element, _selectionFilterFactory.CreateLineSelectionFilter(), prompt);
        }
        catch
        {
            // Cancelling only the first pick while drawing a LineFillet curve switches the
            // selector back to curve selection. Cancelling the second pick just returns null.
            if (idx == 0 && _curveTypeSelector.GetModifyMode().Equals(ModifyMode.DrawCurve) && _curveTypeSelector.CurveType.Equals(EnvCurveType.LineFillet))
            {
                _curveTypeSelector.Apply(ModifyMode.CurveSelection);
            }
            return null;
        }
        finally
        {
            _localizedStrings.Clear();
        }
    }

    public IList<Curve> GetCurves()
    {
        // The list always has one entry, which is null if no fillet has been computed yet.
        return new List<Curve>() { _curve };
    }

    public CurveEndpoint GetEndpoint()
    {
        return CurveEndpoint.CreateEmpty();
    }

    public CurveTypeCapabilities GetCapabilities()
    {
        return new CurveTypeCapabilities(EnvCurveType.LineFillet);
    }

    public CurveSettings GetCurveSettings()
    {
        return null;
    }
}
