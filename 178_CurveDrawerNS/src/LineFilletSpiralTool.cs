/*
 * Lets the user pick two lines held in direct shapes and computes a connecting curve between them.
 * That curve is an arc fillet when no alignment panel is available or the panel asks for Arc or
 * Various; otherwise it is a curve built through each line's far end and their intersection.
 * AllowSelection drives the sequence: it picks both lines, then takes a preset radius or lets the
 * user drag while a mouse hook calls CreateInBuild to redraw a preview. The result goes into
 * _curveInBuild and _curveSettings. ApplyInBuild then extends or trims both lines to their
 * intersection in one transaction and registers a control point there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Entities.SelectionProviderNS;
using CurveDrawerNS.Entities.MultilangManagerNS;
using CurveDrawerNS.Misc;
using Document = Autodesk.Revit.DB.Document;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class LineFilletSpiralTool : IElementSelectionFilter
{
    /// <summary>
    /// Takes the document and the selection from the application and the services from the
    /// drawer's container.
    /// </summary>
    public LineFilletSpiralTool(UIApplication uiApplication)
    {
        this._uiApplication = uiApplication;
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
        this._mouseHook = ServiceLocator.Get<MouseHookService>();
        this._changeNotifier = ServiceLocator.Get<ChangeNotifier>();
        this._multilangManager = ServiceLocator.Get<IMultiLangTranslator>();
    }

    private readonly UIApplication _uiApplication;
    /// <summary>
    /// Curve computed by the latest AllowSelection call and handed to ApplyInBuild.
    /// </summary>
    private Curve _curveInBuild;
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
    private readonly MouseHookService _mouseHook;
    private readonly ChangeNotifier _changeNotifier;
    private readonly IMultiLangTranslator _multilangManager;
    /// <summary>
    /// Null until AllowSelection sets it: a new CurveSettings carrying the radius for an arc
    /// fillet, or a clone of the panel's current settings in the non-arc case. ApplyInBuild falls
    /// back to new settings when it is null.
    /// </summary>
    private CurveSettings _curveSettings;

    public bool AllowSelection(CurveEndpoint endpoint)
    {
        // A null host or a non-AlignmentPanelViewModel result makes this return false
        // rather than throw.
        var plugin = _pluginHost?.Configure(null, Plugin.Ultimate) as AlignmentPanelViewModel;
        if (plugin?.AlignmentToolsViewModel is null) return false;
        // Enables the alignment tools and disables their radius input before the picks start.
        plugin.AlignmentToolsViewModel.IsEnabled = true;
        plugin.AlignmentToolsViewModel.IsEnabledRadius = false;
        var prevReference = GetReferenceLine(0);
        if (prevReference is null) return false;
        var nextReference = GetReferenceLine(1);
        if (nextReference is null) return false;
        // Picking the same element twice is rejected, so the two lines always come from distinct
        // elements.
        if (prevReference.ElementId.Equals(nextReference.ElementId)) return false;
        var prevLine = GetReferenceLine(prevReference)!;
        var nextLine = GetReferenceLine(nextReference)!;
        if (UsesArcFillet())
        {
            // A radius already held by the host skips the interactive drag. The third tuple item
            // of ComputeFillet is the fillet curve, and a null one aborts.
            var radius = _pluginHost.GetRadiusValue();
            if (radius.HasValue)
            {
                var filletCurve = LineFilletCalculator.ComputeFillet(prevLine, nextLine, radius.Value).Item3;
                if (filletCurve is null) return false;
                _curveInBuild = filletCurve;
                // Only an Arc result records its radius; for any other curve type _curveSettings
                // keeps its earlier value.
                if (_curveInBuild is Arc filletArc)
                {
                    _curveSettings = new CurveSettings();
                    _curveSettings.InscribedCreationOptions.Radius = filletArc.Radius;
                }
                return ApplyInBuild(prevReference, nextReference, _curveInBuild);
            }
            // Without a preset radius the user drags: the preview follows the mouse, and the
            // clicked point, projected by Project2, decides the fillet.
            var pickedPoint = GetPickedPoint(prevLine, nextLine);
            if (pickedPoint is null) return false;
            var projectedPoint = _viewProjector.Project2(pickedPoint);
            _curveInBuild = new LineFilletCalculator(prevLine, nextLine, projectedPoint).Compute();
            if (_curveInBuild is null) return false;
            if (_curveInBuild is Arc pickedArc)
            {
                _curveSettings = new CurveSettings();
                _curveSettings.InscribedCreationOptions.Radius = pickedArc.Radius;
            }
            return ApplyInBuild(prevReference, nextReference, _curveInBuild);
        }
        // In the non-arc case the picked point only has to be non-null; the curve itself comes
        // from the lines' geometry.
        var dragPoint = GetPickedPoint(prevLine, nextLine);
        if (dragPoint is null) return false;
        var viewPoint = _viewProjector.Project2(dragPoint);
        if (viewPoint is null) return false;
        var parallelLines = ComputeIntersectionLines(prevLine, nextLine);
        if (parallelLines.Item1 != null && parallelLines.Item2 != null)
        {
            // The points are the first far end, the intersection, then the second far end. Lines
            // (0,0)–(4,0) and (6,2)–(6,8) meet, extended, at (6,0) and give (0,0), (6,0), (6,8).
            var points = new List<XYZ>
            {
                parallelLines.Item1.GetEndPoint(0),
                parallelLines.Item1.GetEndPoint(1),
                parallelLines.Item2.GetEndPoint(1)
            };
            // A clone of the panel's current settings is kept for GetCurveSettings and for the
            // control point ApplyInBuild registers.
            _curveSettings = plugin.AlignmentToolsViewModel?.CurrentCurveSettings?.Clone();
            _curveInBuild = CurveBuilder.BuildCurve(points, plugin.AlignmentToolsViewModel?.CurrentCurveSettings);
        }
        if (_curveInBuild is null) return false;
        return ApplyInBuild(prevReference, nextReference, _curveInBuild);
    }

    private bool UsesArcFillet()
    {
        // Arc is the default: no alignment panel, or a panel for another plugin, means an arc
        // fillet; only the AlignmentTools panel can select a non-arc type.
        if (_pluginHost?.Configure(null, Plugin.Ultimate) is not AlignmentPanelViewModel plugin) return true;
        if (!plugin.Plugin.Equals(Plugin.AlignmentTools)) return true;
        var selectedCurveType = plugin.AlignmentToolsViewModel?.SelectedCurveType;
        return selectedCurveType == AssociatedSpiralType.Arc ||
               selectedCurveType == AssociatedSpiralType.Various;
    }

    private bool ApplyInBuild(Reference referenceCurve, Reference referenceCurve2, Curve spiralCurve)
    {
        XYZ? pickedPoint;
        // The transaction is disposed in finally, committed only on the intersection path, and
        // rolled back on any exception inside.
        var transaction = new Transaction(_document);
        try
        {
            transaction.Start(CurveDrawerNS.Langs.MultiLang.GetMsg(CurveDrawerNS.Entities.MultilangManagerNS.MultiLangKey.MsgModifyCurve));
            try
            {
                var changedCureves = new List<CurvesChangedArgs>();
                var line = (GetReferenceLine(referenceCurve) as Line)!;
                var line2 = (GetReferenceLine(referenceCurve2) as Line)!;
                var curveFirst = (Curve)line.Clone();
                // Unbound clones let the lines meet even when the segments stop short of each
                // other, and leave the stored lines untouched.
                curveFirst.MakeUnbound();
                var curveSecond = (Curve)line2.Clone();
                curveSecond.MakeUnbound();
                var intersections = CurveIntersector.GetIntersections(curveFirst, curveSecond);
                // When the lines have no intersection, neither line is changed and the method
                // still returns true.
                pickedPoint = intersections.FirstOrDefault();
                if (pickedPoint is not null)
                {
                    var firstLineStart = line.GetEndPoint(0);
                    var firstLineEnd = line.GetEndPoint(1);
                    // The end farther from the intersection is kept, so the line is trimmed or
                    // extended to it. (0,0)–(4,0) with the intersection at (3,0) becomes
                    // (0,0)–(3,0); with it at (6,0) it becomes (0,0)–(6,0). On a tie the end point
                    // is kept.
                    var firstTrimmingPoint = firstLineStart.DistanceTo(pickedPoint) > firstLineEnd.DistanceTo(pickedPoint)
                        ? firstLineStart
                        : firstLineEnd;
                    // A far end closer than ShortCurveTolerance to the intersection would give too
                    // short a line, so that line is left as it is.
                    if (firstTrimmingPoint.DistanceTo(pickedPoint) >= _document.Application.ShortCurveTolerance)
                    {
                        var firstLine = Line.CreateBound(firstTrimmingPoint, pickedPoint);
                        firstLine.SetGraphicsStyleId(line.GraphicsStyleId);
                        // The change record is built before UpdateShape replaces the shape's
                        // geometry.
                        changedCureves.Add(new CurvesChangedArgs(_directShapeManager.FindElement(referenceCurve), _directShapeManager.FindCurve(referenceCurve), firstLine));
                        _directShapeManager.UpdateShape((_document.GetElement(referenceCurve) as DirectShape)!, firstLine);
                    }

                    var secondLineStart = line2.GetEndPoint(0);
                    var secondLineEnd = line2.GetEndPoint(1);
                    var secondTrimmingPoint = secondLineStart.DistanceTo(pickedPoint) > secondLineEnd.DistanceTo(pickedPoint)
                        ? secondLineStart
                        : secondLineEnd;
                    if (secondTrimmingPoint.DistanceTo(pickedPoint) >= _document.Application.ShortCurveTolerance)
                    {
                        var secondLine = Line.CreateBound(secondTrimmingPoint, pickedPoint);
                        secondLine.SetGraphicsStyleId(line2.GraphicsStyleId);
                        changedCureves.Add(new CurvesChangedArgs(_directShapeManager.FindElement(referenceCurve2), _directShapeManager.FindCurve(referenceCurve2), secondLine));
                        _directShapeManager.UpdateShape((_document.GetElement(referenceCurve2) as DirectShape)!, secondLine);
                    }
                    transaction.Commit();
                    // After commit, a LineFilletSpiral control point is registered at the
                    // intersection, carrying a clone of the stored settings, or defaults when none
                    // were stored.
                    var credent = new CurveDraftState
                    {
                        settings = _curveSettings?.Clone() ?? new CurveSettings()
                    };
                    credent.basePoint = pickedPoint;
                    AlignmentToolsController.Instance?.AddControlPoints(EnvCurveType.LineFilletSpiral, new List<CurveDraftState>
                    {
                        credent
                    });
                }

                // Reaching here without an exception counts as success, whether or not either line
                // changed.
                return true;
            }
            catch (Exception)
            {
                transaction.RollBack();
                return false;
            }
        }
        finally
        {
            transaction.Dispose();
        }
    }

    private Line? GetReferenceLine(Reference referenceCurve)
    {
        // Returns null when the shape's curve is not a Line.
        var line = _directShapeManager.FindCurve(referenceCurve) as Line;
        return line;
    }

    private XYZ? GetPickedPoint(Line line, Line line2)
    {
        var gLine = CreateCurveShape();
        // Each mouse move reported by the hook recomputes the preview for the cursor while
        // PickPoint waits for a click.
        var action = new Action<System.Drawing.Point>(_ => CreateInBuild(_, gLine, line, line2));
        try
        {
            _mouseHook.Activate();
            _mouseHook.PointChanged += action;
            _localizedStrings.Reset();
            gLine.Activate();
            var prompt = _multilangManager.Translate2(MultiLangKey.MsgDragArcRadius);
            var result = _selection.PickPoint(prompt);
            return result;
        }
        catch (Exception)
        {
            // Any exception from the pick, such as the user cancelling, yields null.
            return null;
        }
        finally
        {
            // Cleanup runs on every exit: the handler is detached before the hook is deactivated,
            // and the preview is turned off last.
            _localizedStrings.Clear();
            _mouseHook.PointChanged -= action;
            _mouseHook.Deactivate();
            gLine.Deactivate();
        }
    }

    /// <summary>
    /// The preview drawer matches the fillet kind: a circle drawer for arcs, a Hermite drawer
    /// otherwise.
    /// </summary>
    private CurveShape CreateCurveShape()
    {
        return UsesArcFillet()
            ? _curveDrawerFactory.Create(_uiApplication, EnvCurveType.Circle)
            : _curveDrawerFactory.Create(_uiApplication, EnvCurveType.Hermite);
    }

    private void CreateInBuild(System.Drawing.Point point, CurveShape gLine, Line line, Line line2)
    {
        var inBuild = GetInBuild(point, line, line2);
        // A null result, or one holding only nulls, hides the preview; an empty list does too,
        // since All is true on an empty sequence.
        if (inBuild is null || inBuild.All(c => c is null))
        {
            gLine.SetGroupVisible(false);
            return;
        }
        gLine.SetGroupVisible(true);
        // The host's radius value, possibly null, goes with the curves to redraw the preview, and
        // listeners are then told the curves changed.
        var t = _pluginHost.GetRadiusValue();
        gLine.Regenerate(inBuild, t);
        _changeNotifier.RaiseCurvesChanged(inBuild);
    }

    private IList<Curve>? GetInBuild(System.Drawing.Point point, Line line, Line line2)
    {
        // A true result from Configure for this screen point returns null, which hides the
        // preview.
        if (_pluginHost.Configure(point)) return null;
        var viewPoint = _pointConverter.ConvertPoint(point);
        if (viewPoint is null) return [];
        // The screen point becomes a ray along the active view's direction, and Project5 turns
        // that ray into the model point used for the curve.
        var linee = Line.CreateUnbound(viewPoint, _uiApplication.ActiveUIDocument.ActiveGraphicalView.ViewDirection);
        var projectedPoint = _viewProjector.Project5(linee);
        if (projectedPoint is null) return [];
        if (_pluginHost?.Configure(null, Plugin.Ultimate) is not AlignmentPanelViewModel { AlignmentToolsViewModel: not null } alignmentPanel) return [];

        Curve? arc = null;
        if (UsesArcFillet())
        {
            arc = new LineFilletCalculator(line, line2, projectedPoint).Compute();
            if (arc is Arc arcc)
            {
                // The live arc radius is written back to the panel while the user drags.
                alignmentPanel.AlignmentToolsViewModel.ArcRadius = arcc.Radius;
            }
        }
        else
        {
            var parallelLines = ComputeIntersectionLines(line, line2);
            if (parallelLines.Item1 != null && parallelLines.Item2 != null)
            {
                var points = new List<XYZ>
                {
                    parallelLines.Item1.GetEndPoint(0),
                    parallelLines.Item1.GetEndPoint(1),
                    parallelLines.Item2.GetEndPoint(1)
                };
                arc = CurveBuilder.BuildCurve(points, alignmentPanel.AlignmentToolsViewModel?.CurrentCurveSettings);
            }
        }

        // Nulls are filtered out, so no curve means an empty list and a hidden preview.
        return new List<Curve> { arc }.Where(c => c is not null).ToList();
    }

    protected (Line, Line) ComputeIntersectionLines(Line line, Line line2)
    {
        // Both lines are rebuilt unbound from origin and direction, so the intersection may lie
        // beyond either segment.
        var unboundLine = Line.CreateUnbound(line.Origin, line.Direction);
        var unboundLine2 = Line.CreateUnbound(line2.Origin, line2.Direction);
        var commonPoint = CurveIntersector.GetIntersections(unboundLine, unboundLine2).FirstOrDefault();
        // No intersection gives default, a pair of nulls, which both callers check before use.
        if (commonPoint is null) return default;
        // Sorting by distance ascending and taking the last picks the far end; OrderBy is stable,
        // so on a tie endpoint 1 is chosen.
        var p1 = Enumerable.Range(0, 2).Select(line.GetEndPoint).OrderBy(p => p.DistanceTo(commonPoint)).LastOrDefault();
        var p2 = Enumerable.Range(0, 2).Select(line2.GetEndPoint).OrderBy(p => p.DistanceTo(commonPoint)).LastOrDefault();
        return (Line.CreateBound(p1, commonPoint), Line.CreateBound(commonPoint, p2));
    }

    private Reference? GetReferenceLine(int lineNumber)
    {
        // Index 0 prompts for the first line; any other value prompts for the second.
        var message = lineNumber == 0
            ? _multilangManager.Translate2(MultiLangKey.MsgSelectFirstLine)
            : _multilangManager.Translate2(MultiLangKey.MsgSelectSecondLine);
        try
        {
            _localizedStrings.Reset();
            return _selection.PickObject(ObjectType.Element, _selectionFilterFactory.CreateLineSelectionFilter(), message);
        }
        catch (Exception)
        {
            // Cancelling the first pick while drawing a LineFilletSpiral switches the selector
            // back to curve-selection mode; cancelling the second pick only returns null.
            if (lineNumber == 0 && _curveTypeSelector.GetModifyMode().Equals(ModifyMode.DrawCurve) &&
                _curveTypeSelector.CurveType.Equals(EnvCurveType.LineFilletSpiral))
            {
                _curveTypeSelector.Apply(ModifyMode.CurveSelection);
            }

            return null;
        }
        finally
        {
            // The localized strings reset before the pick are cleared on every exit.
            _localizedStrings.Clear();
        }
    }

    public IList<Curve> GetCurves()
    {
        // Each call returns a new empty list; the tool hands out no curves here.
        return new List<Curve>();
    }

    public CurveEndpoint GetEndpoint()
    {
        return CurveEndpoint.CreateEmpty();
    }

    public CurveTypeCapabilities GetCapabilities()
    {
        return new CurveTypeCapabilities(EnvCurveType.LineFilletSpiral);
    }

    /// <summary>
    /// Null until AllowSelection has stored settings.
    /// </summary>
    public CurveSettings GetCurveSettings()
    {
        return _curveSettings;
    }
}
