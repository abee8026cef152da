/*
 * Turns a selection of model curves into an interactive guide curve and relays the guide's events
 * to subscribers. Execute(UIApplication) captures the application and document and clears the
 * dragging flag, and Execute(bool) sets that flag. Execute(IList<Reference>) then tears down any
 * previous guide, resolves each reference to a curve through the shape manager, and classifies the
 * selection. It builds a guide through the factory and subscribes to the guide's events. Picking a
 * control point on the guide stores the chosen option and point, which GetSelectedOption and
 * GetSelectedPoint return, and starts the workflow; CancelHllGuideCurve undoes the subscriptions
 * and resets that selection.
 */
using CurveDrawerNS.Utils;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.Common.XYZComparerNS;
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed partial class CurveDrawingController2 : IReferenceExecutor
{
    private readonly CurveDrawerFactory _hllFactory;
    private readonly IElementSplitter _elementSplitter;
    private readonly IDirectShapeManager _shapeManager;
    private readonly ILocalizedStrings _strings;
    private readonly IWorkflow _workflow;
    private readonly ICurveTypeSelector _curveTypeSelector;
    private readonly IRTreeXYZComparer _comparer;
    private readonly IPointMapper _pointMapper;

    /// <summary>
    /// The guide built by the last successful Execute(IList&lt;Reference&gt;) call; null before
    /// that and after CancelHllGuideCurve.
    /// </summary>
    private CurveShape _currentGuideCurve;
    private UIApplication _uiApp;
    private Document _document;
    private DrawOptions _selectedOption;
    /// <summary>
    /// Gate for Execute(IList&lt;Reference&gt;): while false, that method only records the
    /// references and returns null. Execute(bool) sets it and Execute(UIApplication) clears it.
    /// </summary>
    private bool _isDraggingStarted;
    private XYZ _selectedPoint;
    private IList<Reference> _references;

    /// <summary>
    /// Subscriber lists for the guide's mouse-up, change and release events; the private On*
    /// methods forward the guide's events into them, so subscriptions made here stay in place when
    /// the guide is replaced.
    /// </summary>
    private Action<bool> _mouseUp;
    private Action _shapeChanged;
    private Action _shapeReleased;

    public CurveDrawingController2(CurveDrawerFactory hllFactory,
        IElementSplitter elementSplitter,
        IDirectShapeManager shapeManager,
        ILocalizedStrings strings,
        IWorkflow workflow,
        ICurveTypeSelector curveTypeSelector,
        IRTreeXYZComparer comparer,
        IPointMapper pointMapper)
    {
        _hllFactory = hllFactory;
        _elementSplitter = elementSplitter;
        _shapeManager = shapeManager;
        _strings = strings;
        _workflow = workflow;
        _curveTypeSelector = curveTypeSelector;
        _comparer = comparer;
        _pointMapper = pointMapper;
    }

    /// <summary>
    /// Adds a mouse-up subscriber; ExecuteAsync with the same delegate removes it.
    /// </summary>
    public void Execute(Action<bool> handler)
    {
        _mouseUp += handler;
    }

    public void ExecuteAsync(Action<bool> handler)
    {
        _mouseUp -= handler;
    }

    /// <summary>
    /// Adds a shape-changed subscriber; the matching ExecuteAsync overload removes it.
    /// </summary>
    public void Execute(Action handler)
    {
        _shapeChanged += handler;
    }

    public void ExecuteAsync(Action handler)
    {
        _shapeChanged -= handler;
    }

    public IList<Reference> GetReferences()
    {
        return _references;
    }

    /// <summary>
    /// OnComplete adds and OnCancel removes a subscriber to the guide's release event.
    /// </summary>
    public void OnComplete(Action handler)
    {
        _shapeReleased += handler;
    }

    public void OnCancel(Action handler)
    {
        _shapeReleased -= handler;
    }

    /// <summary>
    /// Must run before Execute(IList&lt;Reference&gt;): the factory receives _uiApp and
    /// IsInvalidReference looks elements up in _document. It also clears the dragging flag, so a
    /// later selection is ignored until Execute(true).
    /// </summary>
    public void Execute(UIApplication uiApp)
    {
        _uiApp = uiApp;
        _document = uiApp.ActiveUIDocument.Document;
        _isDraggingStarted = false;
    }

    /// <summary>
    /// With no active guide, returns the default tuple: a null diameter and the default placement
    /// value.
    /// </summary>
    public (double? Diameter, CurveModifyOptions Placement) GetDiameterAndPlacement()
    {
        return _currentGuideCurve?.GetViewState() ?? default;
    }

    public void Execute(bool value)
    {
        _isDraggingStarted = value;
    }

    /// <summary>
    /// Does nothing when no guide exists. Otherwise clears the guide's geometry by regenerating it
    /// from an empty list and deactivates it. It removes each handler that
    /// Execute(IList&lt;Reference&gt;) added, using the same added/changed pairing, then forgets
    /// the guide and the picked option and point.
    /// </summary>
    public void CancelHllGuideCurve()
    {
        if (_currentGuideCurve == null) return;

        _currentGuideCurve.RefreshView();
        _currentGuideCurve.Regenerate(new List<Curve>(), null);
        _currentGuideCurve.Deactivate();
        _currentGuideCurve.RemoveModelAdded(OnPointPicked);
        _currentGuideCurve.RemoveModelChanged(_strings.Clear);
        // A new delegate for the same target and method compares equal to the one added earlier,
        // so this removal matches that subscription.
        _currentGuideCurve.RemoveModelAdded(new Action<bool>(_strings.Load));
        _currentGuideCurve.RemoveModelAdded(OnMouseUp);
        _currentGuideCurve.RemoveModelChanged(OnShapeChanged);
        _currentGuideCurve.RemoveModelAdded(OnShapeReleased);

        _currentGuideCurve = null;
        _selectedPoint = null;
        _selectedOption = DrawOptions.None;
    }

    /// <summary>
    /// Returns the new guide, or null when dragging has not started, the selection is empty, or any
    /// curve type is unsupported. The references are stored before any of these checks, so
    /// GetReferences returns them even when no guide is built.
    /// </summary>
    public CurveShape Execute(IList<Reference> references)
    {
        _references = references;

        if (!_isDraggingStarted)
            return null;

        // The previous guide is dismantled before the empty check, so an empty selection also
        // clears it.
        CancelHllGuideCurve();

        if (!references.Any()) return null;

        var curves = references.Select(GetCurve).ToList();
        var lineType = GetLineType(curves);

        if (lineType == EnvCurveType.Undefined) return null;

        // Used twice: it picks the detail level passed below (30 for one connected set, 0
        // otherwise) and, together with a Common type, decides whether endpoint markers are added.
        var selectedWholeCircularConnectedSet = GeomUtils.IsOnlyOneConnectedSet(curves);
        _currentGuideCurve = _hllFactory.Create(_uiApp, lineType);
        // True only for a single selected arc or ellipse, or for a single line whose element the
        // splitter leaves with no exits or no entries; the result sets both the collapsed and the
        // visible state.
        var isSmartDraggWhenHeld = IsSmartDragWhenHeld(references, curves);
        _currentGuideCurve.SetCollapsed(isSmartDraggWhenHeld);
        _currentGuideCurve.SetVisible(isSmartDraggWhenHeld);
        _currentGuideCurve.SetModelVisible(true);
        _currentGuideCurve.ApplyLineStyle(LineStyle.BackgroundLine, false);
        _currentGuideCurve.SetDetailLevel(selectedWholeCircularConnectedSet ? 30 : 0);
        _currentGuideCurve.Regenerate(curves, null);

        var isCommonLineType = lineType.Equals(EnvCurveType.Common);
        // Markers are placed only for a mix of supported curve types (Common) that form one
        // connected set, for example a line joined to a spline.
        var isProjectedWithReferenceCurves = isCommonLineType & selectedWholeCircularConnectedSet;
        if (isProjectedWithReferenceCurves)
            CreateAndProjectPoints(_currentGuideCurve, curves);

        _currentGuideCurve.Activate();
        // The subscriptions are made after Activate, with ResetTool called between them;
        // CancelHllGuideCurve removes the same six handlers.
        _currentGuideCurve.AddModelChanged(_strings.Clear);
        _currentGuideCurve.AddModelAdded(new Action<bool>(_strings.Load));
        _currentGuideCurve.AddModelAdded(OnPointPicked);
        _currentGuideCurve.ResetTool();
        _currentGuideCurve.AddModelAdded(OnMouseUp);
        _currentGuideCurve.AddModelChanged(OnShapeChanged);
        _currentGuideCurve.AddModelAdded(OnShapeReleased);

        return _currentGuideCurve;
    }

    private void OnShapeReleased()
    {
        _shapeReleased?.Invoke();
    }

    private void OnShapeChanged()
    {
        _shapeChanged?.Invoke();
    }

    private void OnMouseUp(bool isLeftMouseButtonDown)
    {
        _mouseUp?.Invoke(isLeftMouseButtonDown);
    }

    /// <summary>
    /// Places a marker at each distinct end point of the open bound curves. Points are merged with
    /// a 1e-05 tolerance, and counting matches, capped at two, tells a free end (one match) from a
    /// shared one. Example: lines A→B and B→C give points A, B, B, C. A counts 1 and is not a
    /// second end point, so TangentStart; C counts 1 and is one, so TangentEnd; B counts 2, so
    /// Intersection, kept because both touching curves are lines.
    /// </summary>
    private void CreateAndProjectPoints(CurveShape guideCurve, List<Curve> curves)
    {
        var startPoints = GetStartPoints(curves);
        var endPoints = GetEndPoints(curves);
        var combinedCurvePoints = startPoints.Concat(endPoints).ToList();
        var distinctXyzs = _comparer.InitialiseAndDistinct(combinedCurvePoints, 1e-05, false);

        foreach (var distinctXyz in distinctXyzs)
        {
            var count = combinedCurvePoints
                .Where(combinedCurvePoint => combinedCurvePoint.IsAlmostEqualTo(distinctXyz))
                .Take(2)
                .Count();
            var pointType = GetPointType(count, distinctXyz, endPoints);

            // A shared point gets a marker only if every curve with an end at it is a Line,
            // HermiteSpline or NurbSpline; a single arc or ellipse there skips it.
            if (pointType.Equals(DrawOptions.Intersection))
            {
                var areAllRing = curves
                    .Where(curve => IsSmartDragWhenHeld(curve, distinctXyz))
                    .All(IsRing);
                if (!areAllRing) continue;
            }

            var point = new HoverBillboard(pointType);
            point.SetCenter(VectorExtensions.ToVector3(distinctXyz));
            guideCurve.GetTool().Add(point);
        }
    }

    private List<XYZ> GetEndPoints(List<Curve> curves)
    {
        var points = curves
            .Where(IsOpenBoundCurve)
            .Select(curve => curve.GetEndPoint(1))
            .ToList();

        return points;
    }

    /// <summary>
    /// A point seen once is TangentEnd when it matches some curve's second end point and
    /// TangentStart otherwise; a count of two or more gives Intersection.
    /// </summary>
    private DrawOptions GetPointType(int count, XYZ endPoint, IEnumerable<XYZ> addedEndPoints)
    {
        var pointType = count == 1
            ? addedEndPoints.Any(p => p.IsAlmostEqualTo(endPoint))
                ? DrawOptions.TangentEnd
                : DrawOptions.TangentStart
            : DrawOptions.Intersection;

        return pointType;
    }

    private bool IsRing(Curve arc)
    {
        var result = arc is Line || arc is HermiteSpline || arc is NurbSpline;
        return result;
    }

    /// <summary>
    /// True when either end of the curve lies at the point, within the tolerance of
    /// IsAlmostEqualTo.
    /// </summary>
    private bool IsSmartDragWhenHeld(Curve arc, XYZ point)
    {
        var result = new[]
        {
            arc.GetEndPoint(0),
            arc.GetEndPoint(1)
        }
        .Any(value => value.IsAlmostEqualTo(point));

        return result;
    }

    private List<XYZ> GetStartPoints(List<Curve> curves)
    {
        var points = curves
            .Where(IsOpenBoundCurve)
            .Select(curve => curve.GetEndPoint(0))
            .ToList();

        return points;
    }

    /// <summary>
    /// Unbound curves are rejected before the closed check; only bound, non-closed curves supply
    /// start and end points.
    /// </summary>
    private bool IsOpenBoundCurve(Curve curve)
    {
        if (!curve.IsBound) return false;

        var isClosed = CurveExtensions.IsClosedCurve(curve);
        var result = isClosed == false;
        return result;
    }

    /// <summary>
    /// Switches the selector to control-point modification. The option and point are stored before
    /// the workflow starts, so they are already set when Start runs.
    /// </summary>
    private void OnPointPicked(DrawOptions option, XYZ point)
    {
        _curveTypeSelector.Apply(ModifyMode.ModifyByControlPoint);
        _selectedOption = option;
        _selectedPoint = point;
        _workflow.Start();
    }

    /// <summary>
    /// More than one reference always gives false; with exactly one, the first reference and curve
    /// decide.
    /// </summary>
    private bool IsSmartDragWhenHeld(IList<Reference> references, IList<Curve> curves)
    {
        var result = references.Count == 1
            ? IsSmartDragWhenHeld(references.FirstOrDefault(), curves.FirstOrDefault())
            : false;

        return result;
    }

    /// <summary>
    /// Arcs and ellipses always qualify; a line qualifies only when IsInvalidReference holds;
    /// splines and other curves never do.
    /// </summary>
    private bool IsSmartDragWhenHeld(Reference reference, Curve curve)
    {
        var result = curve switch
        {
            Line line => IsInvalidReference(reference),
            Arc circularArc => true,
            Autodesk.Revit.DB.Ellipse ellipse => true,
            _ => false
        };

        return result;
    }

    /// <summary>
    /// Looks the element up in the active document and splits it; an empty exits list or an empty
    /// entries list makes it invalid.
    /// </summary>
    private bool IsInvalidReference(Reference reference)
    {
        var (exits, entries) = _elementSplitter.SplitElements(_document.GetElement(reference));
        var isInvalid = exits.Count == 0 || entries.Count == 0;
        return isInvalid;
    }

    /// <summary>
    /// The type shared by all the curves; curves of several supported types are Common, and one
    /// unsupported curve makes the selection Undefined.
    /// </summary>
    private EnvCurveType GetLineType(IList<Curve> curves)
    {
        // Example: a line and an arc give {Line, Circle}, so Common; two lines give Line; an empty
        // list gives Undefined.
        var types = curves.Select(GetLineType).Distinct().ToList();
        if (!types.Any() || types.Contains(EnvCurveType.Undefined)) return EnvCurveType.Undefined;
        return types.Count == 1 ? types[0] : EnvCurveType.Common;
    }

    /// <summary>
    /// Every Arc, closed or not, maps to Circle.
    /// </summary>
    private EnvCurveType GetLineType(Curve curve)
    {
        var curveType = curve switch
        {
            Line _ => EnvCurveType.Line,
            Arc _ => EnvCurveType.Circle,
            Autodesk.Revit.DB.Ellipse _ => EnvCurveType.Ellipse,
            HermiteSpline _ => EnvCurveType.Hermite,
            NurbSpline _ => EnvCurveType.Nurb,
            _ => EnvCurveType.Undefined
        };

        return curveType;
    }

    public DrawOptions GetSelectedOption()
    {
        return _selectedOption;
    }

    public XYZ GetSelectedPoint()
    {
        return _selectedPoint;
    }

    private Curve GetCurve(Reference reference)
    {
        var curve = _shapeManager.FindCurve(reference);
        return curve;
    }
}
