/*
 * Draws an arc that leaves an existing curve end along its tangent. AllowSelection takes the start
 * point and tangent from the endpoint it is given, or asks the user to pick a point on a curve. It
 * then shows a circle-type preview that UpdatePreview rebuilds on every mouse move, and asks for
 * the end point. The arc is built by TangentArcBuilder from both points after projection by
 * IViewProjector.Project2. The arc and a new endpoint built from it are kept in _curve and
 * _endpoint, where GetCurves and GetEndpoint read them, so a later call can continue from the
 * arc's end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using JetBrains.Annotations;
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Misc;
using Point = System.Drawing.Point;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveDrawingTool5 : IElementSelectionFilter
{
    /// <summary>
    /// Takes the document and the selection from the application and the services from the
    /// drawer's container.
    /// </summary>
    public CurveDrawingTool5(UIApplication uiApplication)
    {
        this._selection = uiApplication.ActiveUIDocument.Selection;
        this._selectionFilterFactory = ServiceLocator.Get<SelectionFilterFactory>();
        this._document = uiApplication.ActiveUIDocument.Document;
        this._uiapp = uiApplication;
        this._curveTypeSelector = ServiceLocator.Get<ICurveTypeSelector>();
        this._viewProjector = ServiceLocator.Get<IViewProjector>();
        this._curveDrawerFactory = ServiceLocator.Get<CurveDrawerFactory>();
        this._pointConverter = ServiceLocator.Get<IPointConverter>();
        this._localizedStrings = ServiceLocator.Get<ILocalizedStrings>();
        this._pluginHost = ServiceLocator.Get<IPluginHost>();
        this._mouseHookService = ServiceLocator.Get<MouseHookService>();
        this._changeNotifier = ServiceLocator.Get<ChangeNotifier>();
    }

    /// <summary>
    /// Last arc built by AllowSelection; stays null until a call gets as far as building one.
    /// </summary>
    [CanBeNull]
    private Curve _curve;

    [CanBeNull]
    private readonly Selection _selection;

    [NotNull]
    private readonly SelectionFilterFactory _selectionFilterFactory;

    [CanBeNull]
    private readonly Document _document;

    [CanBeNull]
    private readonly UIApplication _uiapp;

    [NotNull]
    private readonly ICurveTypeSelector _curveTypeSelector;

    /// <summary>
    /// End of the chain. It is set to the endpoint passed in, replaced by the new arc's endpoint on
    /// success, and set to an empty endpoint when the end pick fails in tangent-arc drawing mode.
    /// </summary>
    [CanBeNull]
    private CurveEndpoint _endpoint;

    [NotNull]
    private readonly IViewProjector _viewProjector;

    [NotNull]
    private readonly CurveDrawerFactory _curveDrawerFactory;

    [NotNull]
    private readonly IPointConverter _pointConverter;

    [NotNull]
    private readonly ILocalizedStrings _localizedStrings;

    [NotNull]
    private readonly IPluginHost _pluginHost;

    [NotNull]
    private readonly MouseHookService _mouseHookService;

    [NotNull]
    private readonly ChangeNotifier _changeNotifier;

    public bool AllowSelection([NotNull] CurveEndpoint endpoint)
    {
        // The argument is stored first, so a call that returns false early still leaves it as the
        // current endpoint.
        _endpoint = endpoint;

        XYZ startPoint;
        XYZ tangent;
        // An endpoint with a point continues the chain; otherwise the user picks a curve, and its
        // nearer end and outward tangent are used.
        if (endpoint.GetEndPoint() != null)
        {
            startPoint = endpoint.GetEndPoint();
            tangent = endpoint.GetEndTangent();
        }
        else
        {
            (startPoint, tangent) = PickStartPointAndTangent();
        }

        // A null start means the pick was cancelled, failed or did not hit a curve; no arc is
        // made.
        if (startPoint == null)
        {
            return false;
        }

        // The start is projected here, and the end after it is picked, so both points handed to
        // TangentArcBuilder come from the same projection.
        var projectedStart = _viewProjector.Project2(startPoint);
        var endPoint = PickEndPoint(projectedStart, tangent);
        if (endPoint == null)
        {
            return false;
        }

        var projectedEnd = _viewProjector.Project2(endPoint);
        // The tangent is passed on unprojected, as it was read from the endpoint or the picked
        // curve.
        _curve = new TangentArcBuilder(projectedStart, projectedEnd, tangent).BuildArc();
        if (_curve == null)
        {
            return false;
        }

        // Replacing the endpoint with one built from the new arc lets the next call start where
        // this arc ends.
        _endpoint = new CurveEndpoint(_curve);
        return true;
    }

    private (XYZ, XYZ) PickStartPointAndTangent()
    {
        try
        {
            _localizedStrings.Reset();
            // Reset runs before the pick and Clear runs in the finally block, so the two stay
            // paired even when the pick throws.
            var pickedReference = _selection.PickObject(ObjectType.PointOnElement, _selectionFilterFactory.CreateConnectedPointFilter(_uiapp));
            var curve = _document.GetElement(pickedReference).GetGeometryObjectFromReference(pickedReference) as Curve;
            if (curve == null)
            {
                return default;
            }

            // Picks whichever end lies nearer the picked point: with end 0 at distance 5 and end 1
            // at distance 2, the index is 1.
            var endIndex = new[] {(curve.GetEndPoint(0), 0), (curve.GetEndPoint(1), 1)}
                .OrderBy(x => x.Item1.DistanceTo(pickedReference.GlobalPoint))
                .FirstOrDefault()
                .Item2;

            var currentPoint = curve.GetEndPoint(endIndex);
            var endParameter = curve.GetEndParameter(endIndex);
            // BasisX of the derivative transform is the curve's first derivative at that end,
            // pointing toward increasing parameter.
            var originTangent = curve.ComputeDerivatives(endParameter, false).BasisX;
            // At end 0 the derivative points back into the curve, so it is reversed; the tangent
            // then always points outward beyond the chosen end.
            if (endIndex == 0)
            {
                originTangent = originTangent.Negate();
            }

            return (currentPoint, originTangent);
        }
        catch
        {
            // Any exception from the pick lands here, including the one Revit raises when the user
            // cancels. In tangent-arc drawing mode, the tool switches back to curve selection.
            if (_curveTypeSelector.GetModifyMode() == ModifyMode.DrawCurve && _curveTypeSelector.CurveType == EnvCurveType.ArcByTangent)
            {
                _curveTypeSelector.Apply(ModifyMode.CurveSelection);
            }

            return (null, null);
        }
        finally
        {
            // Runs on success, on a non-curve pick and on failure alike.
            _localizedStrings.Clear();
        }
    }

    [CanBeNull]
    private XYZ PickEndPoint(XYZ startPoint, XYZ tangent)
    {
        // The preview drawer comes from the factory as a Circle type; UpdatePreview fills it with
        // the candidate arc.
        var preview = _curveDrawerFactory.Create(_uiapp, EnvCurveType.Circle);
        // Kept in a variable so the same delegate can be removed in the finally block.
        Action<Point> onMouseMove = point => UpdatePreview(point, preview, startPoint, tangent);
        try
        {
            // The hook is activated and the handler attached before PickPoint, so the preview
            // follows the mouse while Revit waits for the click.
            _mouseHookService.Activate();
            _mouseHookService.PointChanged += onMouseMove;
            preview.Activate();
            preview.SetCollapsed(false);
            _localizedStrings.Reset();
            // Returns the clicked point unprojected; AllowSelection projects it.
            return _selection.PickPoint();
        }
        catch
        {
            // A cancelled or failed end pick in tangent-arc drawing mode clears the stored
            // endpoint, so the chain is not continued from it.
            if (_curveTypeSelector.GetModifyMode() == ModifyMode.DrawCurve && _curveTypeSelector.CurveType == EnvCurveType.ArcByTangent)
            {
                _endpoint = CurveEndpoint.CreateEmpty();
            }

            return null;
        }
        finally
        {
            // Detaches the handler and shuts down the hook and the preview whether the pick
            // succeeded or threw; otherwise they would keep reacting to the mouse after the pick.
            _mouseHookService.PointChanged -= onMouseMove;
            _mouseHookService.Deactivate();
            preview.Deactivate();
            _localizedStrings.Clear();
        }
    }

    private void UpdatePreview(Point screenPoint, CurveShape preview, XYZ startPoint, XYZ tangent)
    {
        // When the plugin host's Configure returns true for this point, the preview is left as it
        // is.
        if (_pluginHost.Configure(screenPoint))
        {
            return;
        }

        var point = _pointConverter.ConvertPoint(screenPoint);
        if (point == null)
        {
            return;
        }

        // Casts an unbound line along the active view's direction through the converted point;
        // Project5 turns it into the model point that the preview uses.
        var line = Line.CreateUnbound(point, _uiapp.ActiveUIDocument.ActiveGraphicalView.ViewDirection);
        var projectedPoint = _viewProjector.Project5(line);
        if (projectedPoint == null)
        {
            return;
        }

        // Points closer than this tolerance to the start are skipped, so no arc is attempted from
        // a near-zero chord.
        if (startPoint != null && projectedPoint.DistanceTo(startPoint) < 0.0032808398950131233)
        {
            return;
        }

        var offset = _pluginHost.GetOffsetValue();
        // A null from BuildArc is filtered out, so the list holds one arc or none, and an empty
        // list reaches Regenerate and the change notification.
        var curves = new List<Curve> {new TangentArcBuilder(startPoint, projectedPoint, tangent).BuildArc()}
            .Where(x => x != null)
            .ToList();

        // The preview is redrawn with the plugin host's offset, then listeners get the same curve
        // list.
        preview.Regenerate(curves, offset);
        _changeNotifier.RaiseCurvesChanged(curves);
    }

    public IList<Curve> GetCurves()
    {
        // Always a one-item list holding _curve as it stands, even before an arc has been built.
        return new List<Curve> {_curve};
    }

    public CurveEndpoint GetEndpoint()
    {
        return _endpoint;
    }

    public CurveTypeCapabilities GetCapabilities()
    {
        return new CurveTypeCapabilities(EnvCurveType.ArcByTangent);
    }

    public CurveSettings GetCurveSettings()
    {
        return null;
    }
}
