/*
 * Lets the user extend a curve chain with a curve tangent to where the chain ends. The start point
 * and direction come from the endpoint passed in, or else from the end of a curve the user picks.
 * The second point comes from a point pick. While that pick is open, a mouse hook redraws a
 * preview shape on every move through CreateCurve, which uses the same builders as the final
 * result. IsArcType picks the builder: either a tangent arc, split in two when it spans half a
 * turn or more, or a three-point arc joined to the start and the picked point by straight lines.
 * AllowSelection must run before GetCurves, GetEndpoint and GetCurveSettings, because they read
 * the state it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using CurveDrawerNS.Misc;
using CurveDrawerNS.Entities.Data;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class AlignmentCurveTool : IElementSelectionFilter
{
    /// <summary>
    /// Takes the document and the selection from the application and the services from the
    /// drawer's container.
    /// </summary>
    public AlignmentCurveTool(UIApplication uiApplication)
    {
        this._selection = uiApplication.ActiveUIDocument.Selection;
        this._filter = ServiceLocator.Get<SelectionFilterFactory>();
        this._document = uiApplication.ActiveUIDocument.Document;
        this._uiApp = uiApplication;
        this._curveTypeSelector = ServiceLocator.Get<ICurveTypeSelector>();
        this._viewProjector = ServiceLocator.Get<IViewProjector>();
        this._curveDrawerFactory = ServiceLocator.Get<CurveDrawerFactory>();
        this._pointConverter = ServiceLocator.Get<IPointConverter>();
        this._localizedStrings = ServiceLocator.Get<ILocalizedStrings>();
        this._pluginHost = ServiceLocator.Get<IPluginHost>();
        this._mouseHook = ServiceLocator.Get<MouseHookService>();
        this._changeNotifier = ServiceLocator.Get<ChangeNotifier>();
    }

    private readonly Selection _selection;
    private readonly SelectionFilterFactory _filter;
    private readonly Document _document;
    private readonly UIApplication _uiApp;
    private readonly ICurveTypeSelector _curveTypeSelector;
    /// <summary>
    /// Starts as the endpoint given to AllowSelection and is replaced after a successful run by one
    /// built from the last bound result curve. GetPoint sets it empty when a point pick fails in
    /// tangent-spiral drawing mode.
    /// </summary>
    private CurveEndpoint _curveEndpoint;
    private readonly IViewProjector _viewProjector;
    private readonly CurveDrawerFactory _curveDrawerFactory;
    private readonly IPointConverter _pointConverter;
    private readonly ILocalizedStrings _localizedStrings;
    private readonly IPluginHost _pluginHost;
    private readonly MouseHookService _mouseHook;
    private readonly ChangeNotifier _changeNotifier;
    /// <summary>
    /// Curves from the last AllowSelection run, which may include unbound ones that GetCurves
    /// filters out. Assigned only once a point has been picked.
    /// </summary>
    private List<Curve> _resultCurve;
    /// <summary>
    /// Settings read from the alignment panel in the last run that reached the build step; null
    /// when the host gives no panel view model.
    /// </summary>
    private CurveSettings _curveSettings;

    /// <summary>
    /// Starts from the endpoint when it holds one, else from the end of a picked curve, and builds
    /// the tangent curve to the point then picked; false when a pick is cancelled or gives no curve.
    /// </summary>
    public bool AllowSelection(CurveEndpoint endpoint)
    {
        _curveEndpoint = endpoint;
        // The passed endpoint is used only when it yields a point. A null endpoint, or one without
        // a point, falls back to picking a curve, which returns (null, null) on cancel.
        var (startPoint, direction) = endpoint?.GetEndPoint() != null
            ? (endpoint.GetEndPoint(), endpoint.GetEndTangent())
            : GetFirstCurvePointAndDirection();
        if (startPoint is null || direction is null)
            return false;
        XYZ pickedPoint = GetPoint(startPoint, direction);
        if (pickedPoint is null)
            return false;
        // Any link of this chain may be null, and the three-point builder receives the settings as
        // they are.
        var settings = (_pluginHost?.Configure((Document)null, Plugin.Ultimate) as AlignmentPanelViewModel)?.AlignmentToolsViewModel?.CurrentCurveSettings;
        var curves = new List<Curve>();
        // In the tangent-arc case GetAppropriateSelectionCurve splits the arc, so an arc of at
        // least a half turn comes back as two pieces.
        if (IsArcType())
        {
            var arc = new TangentArcBuilder(startPoint, pickedPoint, direction).BuildArc();
            if (arc != null)
                curves.AddRange(GetAppropriateSelectionCurve(arc));
        }
        else
        {
            Curve curve = new ThreePointArcBuilder(startPoint, pickedPoint, direction, settings).CreateArc();
            if (curve != null)
            {
                // Straight lead-in and lead-out lines are added only when the gap is at least the
                // application's short-curve tolerance. The order is lead-in, arc, lead-out, so the
                // last curve ends at the picked point.
                if (startPoint.DistanceTo(curve.GetEndPoint(0)) >= _document.Application.ShortCurveTolerance)
                    curves.Add(Line.CreateBound(startPoint, curve.GetEndPoint(0)));
                curves.Add(curve);
                if (curve.GetEndPoint(1).DistanceTo(pickedPoint) >= _document.Application.ShortCurveTolerance)
                    curves.Add(Line.CreateBound(curve.GetEndPoint(1), pickedPoint));
            }
        }
        // Stored before the emptiness check, so GetCurves reflects this run even when false is
        // returned.
        _resultCurve = curves;
        _curveSettings = settings;
        // Unbound curves are skipped. If none is bound, the method fails and _curveEndpoint keeps
        // the endpoint passed in.
        var last = curves.LastOrDefault(x => x.IsBound);
        if (last is null)
            return false;
        // The next segment starts where this one ends.
        _curveEndpoint = new CurveEndpoint(last);
        return true;
    }

    private XYZ GetDerivativesOnLineEnd(Curve curve)
    {
        XYZ lineBegin = curve.ComputeDerivatives(curve.GetEndParameter(0), false).BasisX.Normalize();
        XYZ lineEnd = curve.ComputeDerivatives(curve.GetEndParameter(1), false).BasisX.Normalize();
        Line fromLine = Line.CreateUnbound(curve.GetEndPoint(0), lineBegin);
        Line toLine = Line.CreateUnbound(curve.GetEndPoint(1), lineEnd.Negate());
        XYZ intersection = CurveIntersector.GetIntersections(fromLine, toLine).FirstOrDefault();
        return intersection;
    }

    private List<Curve> GetAppropriateSelectionCurve(Curve selectionCurve)
    {

        if (selectionCurve is Line)
        {
            return new List<Curve>
            {
                selectionCurve
            };
        }
        else if (selectionCurve is Arc arc)
        {
            var curves = new List<Curve>();
            // Sweep angle in radians is length over radius. For example, radius 2 and length 7
            // give 3.5, which is at least π, so the arc is split.
            double angle = arc.ApproximateLength / arc.Radius;
            if (angle >= Math.PI)
            {
                // Evaluating at normalized parameter 0.5 gives the mid-point. Projecting it back
                // yields the raw parameter to cut at, since MakeBound takes raw parameters.
                var endParam = selectionCurve.Project(selectionCurve.Evaluate(0.5, true)).Parameter;

                // If cloning, bounding or the casts throw, the failure is swallowed and the list
                // comes back empty, so the caller adds no curve.
                try
                {

                    Curve firstArc = selectionCurve.Clone();
                    Curve secondArc = selectionCurve.Clone();

                    firstArc.MakeBound(selectionCurve.GetEndParameter(0), endParam);
                    secondArc.MakeBound(endParam, selectionCurve.GetEndParameter(1));

                    curves.AddRange(new List<Arc>
                    {
                        (Arc)firstArc,
                        (Arc)secondArc
                    });
                }
                catch { }
            }
            else
            {
                curves.Add(arc);
            }
            return curves;
        }
        else
        {
            // Any other curve type passes through unchanged as a single item.
            return new List<Curve>
            {
                selectionCurve
            };
        }
    }

    private (XYZ, XYZ) GetFirstCurvePointAndDirection()
    {

        try
        {

            // Reset here and Clear in the finally block bracket the pick, so the strings are
            // cleared whether the pick succeeds, is cancelled or throws.
            _localizedStrings.Reset();

            // Cancelling PickObject raises an exception, which lands in the catch below.
            var baseCurveReference = _selection.PickObject(ObjectType.PointOnElement, _filter.CreateConnectedPointFilter(_uiApp));

            var baseCurve = _document.GetElement(baseCurveReference).GetGeometryObjectFromReference(baseCurveReference) as Curve;

            // Picked geometry that is not a curve ends the step with no start.
            if (baseCurve is null) return (null, null);

            // Chooses whichever end lies nearer the picked point; for example, ends 1 and 4 units
            // away select end 0. On a tie, the stable OrderBy keeps end 0.
            var endPointWithParameter = new (XYZ EndPoint, Int32 Parameter)[]
            {
            (baseCurve.GetEndPoint(0), 0),
            (baseCurve.GetEndPoint(1), 1),
            }.OrderBy(x => x.EndPoint.DistanceTo(baseCurveReference.GlobalPoint)).FirstOrDefault();

            XYZ endPoint = baseCurve.GetEndPoint(endPointWithParameter.Parameter);

            var endParameter = baseCurve.GetEndParameter(endPointWithParameter.Parameter);

            // BasisX is the first derivative, the tangent along the curve's parameter direction.
            var direction = baseCurve.ComputeDerivatives(endParameter, false).BasisX;

            // At the start, the tangent points into the curve, so it is reversed to point outward
            // like the tangent at end 1.
            if (endPointWithParameter.Parameter == 0)
            {
                direction = direction.Negate();
            }

            return (endPoint, direction);

        }
        catch
        {

            // On a failed pick while drawing a tangent spiral, the tool switches back to curve
            // selection mode.
            var v = _curveTypeSelector.GetModifyMode().Equals(ModifyMode.DrawCurve) && _curveTypeSelector.CurveType.Equals(EnvCurveType.SpiralByTangent);

            if (v is true)
            {
                _curveTypeSelector.Apply(ModifyMode.CurveSelection);
            }

            return (null, null);

        }
        finally
        {

            _localizedStrings.Clear();

        }

    }

    private XYZ GetPoint(XYZ curveEndPoint, XYZ curveEndDerivative)
    {
        // The preview shape follows the same IsArcType test as the final curves: a circle drawer
        // for tangent arcs, a Hermite drawer otherwise.
        CurveShape shape = CreateShape();

        // Captures the start point and direction, so each mouse move rebuilds the preview from the
        // same start.
        Action<System.Drawing.Point> onMouseMove = point => CreateCurve(point, shape, curveEndPoint, curveEndDerivative);

        try
        {
            // Hook, handler and shape are turned on before the blocking PickPoint, so the preview
            // follows the cursor during the pick.
            _mouseHook.Activate();
            _mouseHook.PointChanged += onMouseMove;
            shape.Activate();
            shape.SetCollapsed(false);

            _localizedStrings.Reset();

            // Blocks until the user clicks; a cancel throws and lands in the catch.
            var point = _selection.PickPoint();

            return point;
        }
        catch
        {
            var v = _curveTypeSelector.GetModifyMode().Equals(ModifyMode.DrawCurve) && _curveTypeSelector.CurveType.Equals(EnvCurveType.SpiralByTangent);

            if (v is true)
            {
                // In tangent-spiral drawing mode, a failed point pick clears the stored endpoint.
                _curveEndpoint = CurveEndpoint.CreateEmpty();
            }

            return null;
        }
        finally
        {
            // The handler is detached before the hook and shape are deactivated. This runs on
            // success and failure alike.
            _mouseHook.PointChanged -= onMouseMove;
            _mouseHook.Deactivate();
            shape.Deactivate();

            _localizedStrings.Clear();
        }
    }

    private CurveShape CreateShape()
    {
        return IsArcType()
            ? _curveDrawerFactory.Create(_uiApp, EnvCurveType.Circle)
            : _curveDrawerFactory.Create(_uiApp, EnvCurveType.Hermite);
    }

    private void CreateCurve(System.Drawing.Point point, CurveShape curveBuilder,
        XYZ firstCurvePoint, XYZ firstCurveDirection)
    {

        // When Configure(point) returns true, the move is ignored and the preview stays as it was.
        var isFirstCurvePick = _pluginHost.Configure(point);

        if (isFirstCurvePick is true)
        {
            return;
        }

        XYZ projectedPoint = _pointConverter.ConvertPoint(point);

        if (projectedPoint is null)
        {
            return;
        }

        // A ray through the converted point along the view direction, which the projector turns
        // into a model point.
        Line viewRay = Line.CreateUnbound(projectedPoint, _uiApp.ActiveUIDocument.ActiveGraphicalView.ViewDirection);

        XYZ userPickedPointXYZ = _viewProjector.Project5(viewRay);

        if (userPickedPointXYZ is null)
        {
            return;
        }
        else
        {

            // Moves within 1/304.8 of the start point are ignored, so no preview is built for
            // them.
            if (firstCurvePoint != null &&
                userPickedPointXYZ.DistanceTo(firstCurvePoint) < 1 / 304.8)
            {
                return;
            }

            // Read before building and passed to Regenerate along with the curves.
            var arcRadiusIsNull = _pluginHost.GetRadiusValue();

            var alignmentToolsViewModel = _pluginHost?.Configure((Document)null, Plugin.Ultimate) as AlignmentPanelViewModel;

            if (alignmentToolsViewModel is null || alignmentToolsViewModel?.AlignmentToolsViewModel is null)
            {
                return;
            }

            List<Curve> elementCurves = new List<Curve>();

            var isArcType = IsArcType();

            if (isArcType)
            {
                var envisionedCurve = new TangentArcBuilder(firstCurvePoint, userPickedPointXYZ, firstCurveDirection)
                    .BuildArc();

                if (envisionedCurve is Arc arc)
                {
                    // Each tangent-arc preview writes its radius to the panel view model, so
                    // ArcRadius tracks the cursor.
                    alignmentToolsViewModel.AlignmentToolsViewModel.ArcRadius = arc.Radius;
                    elementCurves.Add(envisionedCurve);
                }
            }
            else
            {
                // The three-point preview adds lead-in and lead-out lines under the same tolerance
                // test as AllowSelection.
                Curve curve = new ThreePointArcBuilder(
                    firstCurvePoint, userPickedPointXYZ,
                    firstCurveDirection, alignmentToolsViewModel?.AlignmentToolsViewModel?.CurrentCurveSettings).CreateArc();

                if (curve != null)
                {
                    elementCurves.Add(curve);

                    if (firstCurvePoint.DistanceTo(curve.GetEndPoint(0)) >= _document.Application.ShortCurveTolerance)
                    {
                        elementCurves.Add(Line.CreateBound(firstCurvePoint, curve.GetEndPoint(0)));
                    }

                    if (curve.GetEndPoint(1).DistanceTo(userPickedPointXYZ) >= _document.Application.ShortCurveTolerance)
                    {
                        elementCurves.Add(Line.CreateBound(userPickedPointXYZ, curve.GetEndPoint(1)));
                    }
                }
            }

            // Only bound curves reach the preview and the change notification.
            elementCurves = elementCurves.Where(x => x.IsBound is true).ToList();

            curveBuilder.Regenerate(elementCurves, arcRadiusIsNull);

            _changeNotifier.RaiseCurvesChanged(elementCurves);
        }
    }

    bool IsArcType()
    {

        // Arc mode is the default. It is false only when the host returns an alignment panel for
        // the AlignmentTools plugin whose settings fail IsCurveSettingsValid.
        var result = _pluginHost?.Configure((Document)null, Plugin.Ultimate);

        if (result is AlignmentPanelViewModel alignmentToolsApp)
        {
            if (alignmentToolsApp.Plugin.Equals(Plugin.AlignmentTools) &&
                !IsCurveSettingsValid(alignmentToolsApp?.AlignmentToolsViewModel?.CurrentCurveSettings))
            {
                return false;
            }
        }

        return true;
    }

    bool IsCurveSettingsValid(CurveSettings curveSettings)
    {

        // Missing settings count as valid, so IsArcType stays true.
        if (curveSettings is null)
        {
            return true;
        }
        else
        {
            bool isCorrectEnvisioner;

            // Settings are invalid when the curve type is not Arc and a spiral in or out is
            // enabled with a nonzero length. For example, CreateSpiralIn true with SpiralLengthIn
            // 0 still counts as valid.
            if (!curveSettings.CurveType.Equals(AssociatedSpiralType.Arc) &&
                ((curveSettings.InscribedCreationOptions.CreateSpiralIn is true && !curveSettings.InscribedCreationOptions.SpiralLengthIn.Equals(0d)) ||
                 (curveSettings.InscribedCreationOptions.CreateSpiralOut is true && !curveSettings.InscribedCreationOptions.SpiralLengthOut.Equals(0d))))
            {
                isCorrectEnvisioner = false;
            }
            else
            {
                isCorrectEnvisioner = true;
            }


            if (isCorrectEnvisioner is true)
            {

                return true;
            }
            else
            {
                return false;
            }
        }


    }

    public IList<Curve> GetCurves()
    {
        // Returns a new list holding only the bound curves from the last AllowSelection run.
        return _resultCurve.Where(x => x.IsBound is true).ToList();
    }

    public CurveEndpoint GetEndpoint()
    {
        return _curveEndpoint;
    }

    public CurveTypeCapabilities GetCapabilities()
    {
        // Always reports the SpiralByTangent curve type.
        return new CurveTypeCapabilities(EnvCurveType.SpiralByTangent);
    }

    public CurveSettings GetCurveSettings()
    {
        return _curveSettings;
    }
}
