/*
 * Offsets curve elements held as DirectShapes, either by a picked distance or by a value from the
 * plugin host. Consume picks the path: the graphical path picks one curve, hides it inside a
 * rolled-back transaction and measures a second point against it. The numerical path runs a
 * hover-driven loop selection with a live preview, and the side follows the cursor. Both end in
 * transactions that update, create or trim DirectShapes, then raise change notifications and
 * complete the tool. _wallEdges, _offsetSide, _lastOffset and _curvesSelected carry state between
 * the pick callbacks and the steps that follow.
 */
using CurveDrawerNS.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using Converters;

using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.MultilangManagerNS;
using CurveDrawerNS.Entities.SelectionProviderNS;
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveOffsetController : IReferenceConsumer
{
    /// <summary>
    /// Takes the document and the selection from the application and the services from the
    /// drawer's container.
    /// </summary>
    public CurveOffsetController(UIApplication uiApplication)
    {
        this._uiApplication = uiApplication;
        this._pluginHost = ServiceLocator.Get<IPluginHost>();
        this._selection = uiApplication.ActiveUIDocument.Selection;
        this._selectionFilterFactory = ServiceLocator.Get<SelectionFilterFactory>();
        this._modifierManager = ServiceLocator.Get<ICurveTypeSelector>();
        this._document = uiApplication.ActiveUIDocument.Document;
        this._uiDocument = uiApplication.ActiveUIDocument;
        this._offsetCalculator = ServiceLocator.Get<OffsetCalculator>();
        this._viewProjector = ServiceLocator.Get<IViewProjector>();
        this._toolConfigurator = ServiceLocator.Get<IToolConfigurator>();
        this._directShapeManager = ServiceLocator.Get<IDirectShapeManager>();
        this._pointConverter = ServiceLocator.Get<IPointConverter>();
        this._localizedStrings = ServiceLocator.Get<ILocalizedStrings>();
        this._mouseHook = ServiceLocator.Get<MouseHookService>();
        this._viewNavigator = ServiceLocator.Get<IViewNavigator>();
        this._lineDrawer = ServiceLocator.Get<ILineDrawer>();
        this._elementSplitter = ServiceLocator.Get<IElementSplitter>();
        this._curvePairTrimmer = ServiceLocator.Get<ICurvePairTrimmer>();
        this._elementRemover = ServiceLocator.Get<IElementRemover>();
        this._changeNotifier = ServiceLocator.Get<ChangeNotifier>();
        this._toggleState = ServiceLocator.Get<IToggleState>();
        this._curveEventRegistry = ServiceLocator.Get<ICurveEventRegistry>();
        this._drawingServer = ServiceLocator.Get<IDrawingContextServer>();
        this._inputHandler = ServiceLocator.Get<IInputHandler>();
        this._workflow = ServiceLocator.Get<IWorkflow>();
        this._overlay = ServiceLocator.Get<OverlayController>();
        this._translator = ServiceLocator.Get<IMultiLangTranslator>();
    }

    private readonly UIApplication _uiApplication;
    private readonly IPluginHost _pluginHost;
    private readonly Autodesk.Revit.UI.Selection.Selection _selection;
    private readonly SelectionFilterFactory _selectionFilterFactory;
    private readonly ICurveTypeSelector _modifierManager;
    private readonly Document _document;
    private readonly UIDocument _uiDocument;
    private readonly OffsetCalculator _offsetCalculator;
    private readonly IViewProjector _viewProjector;
    private readonly IToolConfigurator _toolConfigurator;
    private readonly IDirectShapeManager _directShapeManager;
    private readonly IPointConverter _pointConverter;
    private readonly ILocalizedStrings _localizedStrings;
    private readonly MouseHookService _mouseHook;
    private readonly IViewNavigator _viewNavigator;
    private readonly ILineDrawer _lineDrawer;
    private readonly IElementSplitter _elementSplitter;
    private readonly ICurvePairTrimmer _curvePairTrimmer;
    private readonly IElementRemover _elementRemover;
    /// <summary>
    /// Ids of DirectShapes that a trim could not shorten. They are removed after trimming, or
    /// deleted if the transaction fails to commit; Consume resets the list on each run.
    /// </summary>
    private IList<ElementId> _wallEdges;
    /// <summary>
    /// The negated delta from the last graphical preview update; AlignSign compares the measured
    /// distance against it.
    /// </summary>
    private double _lastOffset;
    private readonly ChangeNotifier _changeNotifier;
    private readonly IToggleState _toggleState;
    private readonly ICurveEventRegistry _curveEventRegistry;
    private readonly IDrawingContextServer _drawingServer;
    private readonly IInputHandler _inputHandler;
    /// <summary>
    /// Set by OnClicked when a click confirms a non-empty preview. SelectCurveLoop checks it to
    /// tell a confirmed selection from a cancelled pick.
    /// </summary>
    private bool _curvesSelected;
    private readonly IWorkflow _workflow;
    private readonly OverlayController _overlay;
    /// <summary>
    /// The cursor side of the boundary curve as reported by the offset calculator. Zero means no
    /// side is known yet, and with zero GetCurveSign yields no offset.
    /// </summary>
    private int _offsetSide;
    /// <summary>
    /// Raised by OnMouseMoved only when _offsetSide changes. SelectCurveLoop subscribes and
    /// unsubscribes the preview refresh for the duration of one pick.
    /// </summary>
    private Action<int> _offsetSideChanged;
    private readonly IMultiLangTranslator _translator;

    /// <summary>
    /// Empties the caller's reference list and starts a fresh _wallEdges list, so ids from an
    /// earlier run are never deleted again. Any offset mode other than the two handled ones throws.
    /// </summary>
    public void Consume(IList<Reference> pickedReferences)
    {
        _wallEdges = new List<ElementId>();
        pickedReferences.Clear();
        switch (_pluginHost.GetOffsetMode())
        {
            case InputMode.Graphical:
                ProcessGraphical();
                break;
            case InputMode.Numerical:
                ProcessNumerical();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void ProcessNumerical()
    {
        // When the pick ends without a confirmed selection both parts are default; the null check
        // returns before the null edge list is touched.
        var (selectedEdge, edgesOfSameSketch) = SelectCurveLoop();
        if (selectedEdge == null)
            return;

        if (_pluginHost.GetOffsetValue() is not { } offsetValue)
        {
            return;
        }

        // Fewer than two edges means there is no loop, so the single curve is offset the same way
        // as on the graphical path, but with the calculator's side.
        if (edgesOfSameSketch.Count < 2)
        {
            ProcessSelectedCurve(selectedEdge, offsetValue, InputMode.Numerical);
            return;
        }

        ProcessSelectedLoopCurves(selectedEdge, edgesOfSameSketch);
    }

    private void ProcessSelectedLoopCurves(Reference selectedReference, IList<Reference> edgesOfSameSketch)
    {
        // The host's active flag chooses between adding new offset curves and replacing the
        // selected ones in place.
        var inner = _pluginHost.IsActive();
        if (!inner)
        {
            ProcessSelectedLoopCurveOuter(selectedReference, edgesOfSameSketch);
            return;
        }

        ProcessSelectedLoopCurveInner(selectedReference, edgesOfSameSketch);
    }

    private void ProcessSelectedLoopCurveOuter(Reference selectedReference, IList<Reference> edgesOfSameSketch)
    {
        // Arcs are dropped here, but the full edge list is still used below. The counts paired
        // against the offset result include every selected reference.
        var selectedCurves = edgesOfSameSketch.Select(a => _directShapeManager.FindCurve(a))
            .Where(a => a is not Arc)
            .ToList();

        var offsetCurves = GetOffsetCurves(selectedReference, selectedCurves);

        if (!offsetCurves.Any())
        {
            return;
        }

        using var transaction = new Transaction(_document);
        transaction.Start(CurveDrawerNS.Langs.MultiLang.GetMsg(MultiLangKey.Modify));

        // Pairs offsets with references by index, creates elements for extra offsets, and hands
        // back references left without one. For 4 references and 5 offsets, 4 are updated and 1 is
        // created; for 5 references and 3 offsets, 3 are updated and the last 2 are returned.
        var args = ModifyOffsetCurves(offsetCurves, edgesOfSameSketch);
        var ecs = CreateAdditionalCurves(offsetCurves, edgesOfSameSketch);
        var surplus = ReplaceCurves(offsetCurves, edgesOfSameSketch);

        transaction.Commit();
        transaction.Dispose();

        // Notifications go out only after the commit, and each kind only when its list has
        // entries.
        if (ListHelper.HasItems(args))
            _changeNotifier.RaiseCurvesChanged(args);
        if (ecs.Any())
            _changeNotifier.RaiseCurvesChanged(ecs);
        if (surplus.Any())
            _changeNotifier.RaiseElementsRemoved(surplus);

        _toolConfigurator.Complete();
    }

    /// <summary>
    /// Handles the case where the loop offset has fewer segments than the selection. With 5
    /// references and 3 offsets, dif is 2 and index is 3, so references 3 and 4 are looked up,
    /// their ids are passed to UpdateShape and the elements are returned. When dif is below 1 the
    /// result is an empty list.
    /// </summary>
    private IList<EnvCurveElement> ReplaceCurves(IList<Curve> offsetCurves, IList<Reference> selectedReferences)
    {
        var output = new List<EnvCurveElement>();

        var dif = selectedReferences.Count - offsetCurves.Count;
        if (dif < 1)
            return output;

        var index = selectedReferences.Count - dif;
        output = selectedReferences.ToList().GetRange(index, dif).Select(a => FindInList(a)).ToList();
        _directShapeManager.UpdateShape(output.Select(a => a.Id).ToList());
        return output;
    }

    /// <summary>
    /// The mirror case of ReplaceCurves. With 3 references and 5 offsets, dif is 2 and the loop
    /// runs over indexes 3 and 4, creating one element per extra offset curve.
    /// </summary>
    private IList<EnvCurveElement> CreateAdditionalCurves(IList<Curve> offsetCurves, IList<Reference> selectedReferences)
    {
        var output = new List<EnvCurveElement>();

        var dif = offsetCurves.Count - selectedReferences.Count;
        if (dif < 1)
            return output;

        for (var index = offsetCurves.Count - dif; index < offsetCurves.Count; index++)
        {
            output.Add(_directShapeManager.CreateElement(offsetCurves[index]));
        }

        return output;
    }

    /// <summary>
    /// Reads OriginalCurve before UpdateShape, so each change record carries the element's curve as
    /// it was before this edit, paired with its new offset curve.
    /// </summary>
    private List<CurvesChangedArgs> ModifyOffsetCurves(IList<Curve> offsetCurves, IList<Reference> selectedReferences)
    {
        var output = new List<CurvesChangedArgs>();
        var length = Math.Min(offsetCurves.Count, selectedReferences.Count);

        for (var index = 0; index < length; index++)
        {
            var offsetCurve = offsetCurves[index];
            var selectedReference = selectedReferences[index];
            var envCurveElement = _directShapeManager.FindElement(selectedReference);

            var originalCurve = envCurveElement.OriginalCurve;
            _directShapeManager.UpdateShape(selectedReference.ElementId, offsetCurve);

            output.Add(new CurvesChangedArgs(envCurveElement, originalCurve, offsetCurve));
        }

        return output;
    }

    private void ProcessSelectedLoopCurveInner(Reference selectedReference, IList<Reference> edgesOfSameSketch)
    {
        // Only null lookups are removed, and arcs are kept. The offsets are created as new
        // elements and the selected curves stay untouched.
        var selectedCurves = edgesOfSameSketch.Select(a => _directShapeManager.FindCurve(a))
            .Where(a => a != null)
            .ToList();

        var offsetCurves = GetOffsetCurves(selectedReference, selectedCurves);

        if (!offsetCurves.Any())
        {
            return;
        }

        using var transaction = new Transaction(_document);
        transaction.Start(CurveDrawerNS.Langs.MultiLang.GetMsg(MultiLangKey.Modify));

        var created = offsetCurves.Select(a => _directShapeManager.CreateElement(a)).ToList();

        transaction.Commit();
        transaction.Dispose();

        // Raised after the commit with every created element; GetOffsetCurves has already
        // guaranteed that the list is not empty.
        _changeNotifier.RaiseCurvesChanged(created);

        _toolConfigurator.Complete();
    }

    private void ProcessSelectedCurve(Reference selectedReference, double offsetValue, InputMode state)
    {
        // A null offset, from a failed CreateOffset or from the calculator, ends the operation
        // before any transaction starts.
        var offsetCurve = GetOffsetCurve(selectedReference, offsetValue, state);
        if (offsetCurve is null)
            return;

        _modifierManager.Apply(ModifyMode.Modify);

        var messages = new List<CurvesChangedArgs>();

        using var transaction = new Transaction(_document);
        transaction.Start(CurveDrawerNS.Langs.MultiLang.GetMsg(MultiLangKey.Modify));

        if (_pluginHost.IsActive())
        {
            // In active mode the offset becomes a new element and the selected curve keeps its
            // geometry. The notification is raised inside the open transaction.
            var created = CreateDirectshape(offsetCurve);
            _changeNotifier.RaiseCurvesChanged(new List<EnvCurveElement> { created });
        }
        else
        {
            // In replace mode the element and its pre-offset curve are recorded first, because
            // CreateOffsetCurve then overwrites the shape and may append trim records for
            // neighbours.
            messages.Add(new CurvesChangedArgs(_directShapeManager.FindElement(selectedReference),
                        _directShapeManager.FindCurve(selectedReference),
                        offsetCurve))
                    ;
            CreateOffsetCurve(selectedReference, offsetCurve, messages);
        }

        // Completion and notifications happen only on a committed status. Otherwise the elements
        // gathered in _wallEdges during trimming are deleted.
        var status = transaction.Commit();
        if (status.Equals(TransactionStatus.Committed))
        {
            _toolConfigurator.Complete();
            if (ListHelper.HasItems(messages))
                _changeNotifier.RaiseCurvesChanged(messages);
        }
        else
            _directShapeManager.DeleteElements(_wallEdges);
    }

    private Curve GetOffsetCurve(Reference selectedReference, double offsetValue, InputMode state)
    {
        // On the graphical path the value is a measured signed distance applied directly. On the
        // numerical path the calculator also uses the current screen cursor position.
        return state switch
        {
            InputMode.Graphical => GetOffsetCurveGraphical(selectedReference, offsetValue),
            InputMode.Numerical => _offsetCalculator.FindOffsetCurve(_uiDocument, selectedReference, offsetValue, System.Windows.Forms.Cursor.Position),
            _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
        };
    }

    private Curve GetOffsetCurveGraphical(Reference selectedReference, double offsetValue)
    {
        try
        {
            var curve = _directShapeManager.FindCurve(selectedReference);
            // Offsets in the work plane given by Project8's normal. Any exception from the lookup
            // or from the offset becomes null.
            return curve.CreateOffset(offsetValue, _viewProjector.Project8().BasisZ);
        }
        catch (Exception)
        {
            return null;
        }
    }

    private void CreateOffsetCurve(Reference selectedReference, Curve offsetCurve, List<CurvesChangedArgs> args)
    {
        // The original curve is read before UpdateShape, so the neighbour search below uses the
        // old endpoints where adjacent curves still meet.
        var ds = _document.GetElement(selectedReference) as DirectShape;
        var originalCurve = _directShapeManager.FindCurve(selectedReference);
        _directShapeManager.UpdateShape(ds, offsetCurve);
        // Unbound or closed offsets have no endpoints to join to neighbours, so trimming is
        // skipped for them.
        if (!IsEligible(offsetCurve))
            return;

        TrimNeighbourCurves(ds, originalCurve, args);
    }

    private void TrimNeighbourCurves(DirectShape directShape, Curve originalCurve, List<CurvesChangedArgs> args)
    {
        // Runs once for each end, index 0 then 1. A neighbour is trimmed only when exactly one
        // other plain DirectShape is found at that old endpoint. A subclass, or two or more
        // candidates, leaves the end untouched.
        for (var index = 0; index < 2; index++)
        {
            var point = originalCurve.GetEndPoint(index);
            var neighbours = _elementSplitter.SplitElements(_document, point).Where(a => a.GetType() == typeof(DirectShape) && a.Id != directShape.Id).ToList();
            if (neighbours.Count != 1)
                continue;

            // The moved curve is fetched again on each pass, so the second end is trimmed against
            // the result of the first.
            var cr1 = _directShapeManager.GetCurve(directShape.Id);
            var cr2 = _directShapeManager.GetCurve(neighbours[0].Id);
            // Gets the neighbour curve, the moved curve, the old shared point and the moved
            // curve's new endpoint at the same index. A null result for either curve sends that
            // element to _wallEdges instead of updating it.
            var (result1, result2) = _curvePairTrimmer.TrimPair(_document, cr2, cr1, point, cr1.GetEndPoint(index));
            if (result1 is not null)
            {
                args.Add(new CurvesChangedArgs(_directShapeManager.FindElement(new Reference(neighbours[0])), _directShapeManager.GetCurve(neighbours[0].Id), result1));
                _directShapeManager.UpdateShape(neighbours[0] as DirectShape, result1);
            }
            else
                _wallEdges.Add(neighbours[0].Id);

            if (result2 is not null)
            {
                args.Add(new CurvesChangedArgs(_directShapeManager.FindElement(new Reference(directShape)), _directShapeManager.GetCurve(directShape.Id), result2));
                _directShapeManager.UpdateShape(directShape, result2);
            }
            else
                _wallEdges.Add(directShape.Id);
        }

        if (!_wallEdges.Any())
            return;

        // An element can fail at both ends, so ids are made distinct before removal.
        _wallEdges = _wallEdges.Distinct().ToList();
        _elementRemover.RemoveElements(_document, _wallEdges);
    }

    private bool IsEligible(Curve offsetCurve)
    {
        if (!offsetCurve.IsBound)
            return false;

        return !CurveExtensions.IsClosedCurve(offsetCurve);
    }

    private EnvCurveElement CreateDirectshape(Curve curve)
    {
        var envCurveElement = _directShapeManager.CreateElement(curve);
        return envCurveElement;
    }

    private (Reference selectedReference, IList<Reference> edgesOfSameSketch) SelectCurveLoop()
    {
        // The preview uses the dimension line style and shows the offset loop while the cursor
        // moves.
        var preview = new CurveShape(_uiApplication);
        preview.ApplyLineStyle(LineStyle.Dimension, true);

        var filter = _selectionFilterFactory.CreateElementSelectionFilter(_uiApplication, element => element is DirectShape, false);
        Action<IList<Curve>> curvesChanged = curves => OnCurvesChanged(curves, preview);
        Action clicked = () => OnClicked(preview);
        // Starting at zero means GetCurveSign yields 0 and no offset is previewed until the first
        // mouse move reports a side.
        _offsetSide = 0;
        Action<int> sideChanged = _ => OnCurvesChanged(_curveEventRegistry.GetFinalCurves(), preview);
        var session = new InputSession(new List<ArrowKey> { ArrowKey.Tab }, _uiApplication.MainWindowHandle.ToInt64());

        try
        {
            // Hooks are wired in this order before the blocking PickObject call, and the finally
            // block unwinds them. Any handler left attached would keep reacting to mouse and hover
            // events after the tool ends.
            _curveEventRegistry.Configure(true);
            session.Begin();
            session.Attach(new Action(_curveEventRegistry.ConfirmOffset));
            _drawingServer.Render(true);
            _drawingServer.SetDisplayOn();
            _inputHandler.HandleInput();
            _mouseHook.PointChanged += new Action<System.Drawing.Point>(OnMouseMoved);
            _mouseHook.Finished += clicked;
            filter.AddCursorHandler(new Action<Reference>(OnReferenceHovered));
            filter.AddCursorHandler(new Action(_inputHandler.SetCallback));
            _inputHandler.HandleInput(new Action(_curveEventRegistry.ClearCaches));
            _inputHandler.HandleInput(new Action(filter.ResetState));
            _curveEventRegistry.Configure(curvesChanged);
            _mouseHook.Activate();
            session.Attach();
            _curvesSelected = false;
            _overlay.Show();
            _localizedStrings.Reset();
            preview.Activate();
            _offsetSideChanged += sideChanged;
            _modifierManager.Apply(PickStatus.None);

            var message = _translator.Translate2(MultiLangKey.MsgSelectCurveToOffset);
            // A normal return from PickObject yields default. A selection is returned only from
            // the catch block, when the pick ended by an exception after OnClicked set
            // _curvesSelected.
            _selection.PickObject(ObjectType.PointOnElement, filter, message);
            return default;
        }
        catch
        {
            if (_curvesSelected)
            {
                // The returned edges are the registry's final curves mapped back to references,
                // with curves that have no reference dropped. The selected edge is the registry's
                // boundary.
                var curves = _curveEventRegistry.GetFinalCurves();
                var references = curves.Select(a => _directShapeManager.FindReference(a)).Where(a => a != null).ToList();
                return (_curveEventRegistry.Boundary(), references);
            }

            HandlePickCancelled();
            return default;
        }
        finally
        {
            _drawingServer.Render(false);
            preview.Deactivate();
            _offsetSideChanged -= sideChanged;
            _localizedStrings.Clear();
            _overlay.Hide();
            _mouseHook.Finished -= clicked;
            session.Detach();
            session.End();
            session.Detach(new Action(_curveEventRegistry.ConfirmOffset));
            _mouseHook.Deactivate();
            // The empty render and the deactivate call clear the temporary graphics, and
            // UpdateAllOpenViews redraws once the overlay is gone.
            _curveEventRegistry.Register(curvesChanged);
            _drawingServer.Render(new List<Curve>());
            _drawingServer.Deactivate();
            _mouseHook.PointChanged -= new Action<System.Drawing.Point>(OnMouseMoved);
            filter.RemoveCursorHandler(new Action(_inputHandler.SetCallback));
            _inputHandler.SetCallback(new Action(_curveEventRegistry.ClearCaches));
            filter.RemoveCursorHandler(new Action<Reference>(OnReferenceHovered));
            _uiDocument.UpdateAllOpenViews();
        }
    }

    /// <summary>
    /// Forwards the cursor point, then recomputes the side. The event fires only on a change, so
    /// the preview is rebuilt once per side switch and not on every move.
    /// </summary>
    private void OnMouseMoved(System.Drawing.Point point)
    {
        _inputHandler.HandleInput(point);
        var side = GetOffsetSide();
        if (_offsetSide == side)
            return;

        _offsetSide = side;
        _offsetSideChanged?.Invoke(_offsetSide);
    }

    /// <summary>
    /// Returns 0 when there is no hovered boundary, no offset value or no curve for it. Otherwise
    /// the calculator decides the side from the curve, the value and the screen cursor position.
    /// </summary>
    private int GetOffsetSide()
    {
        var reference = _curveEventRegistry.Boundary();
        if (reference == null)
            return 0;

        if (_pluginHost.GetOffsetValue() is not { } offsetValue)
            return 0;

        var curve = _directShapeManager.FindCurve(reference);
        if (curve == null)
            return 0;

        return _offsetCalculator.FindOffsetIndex(_uiDocument, curve, offsetValue, System.Windows.Forms.Cursor.Position);
    }

    private void OnReferenceHovered(Reference reference)
    {
        _curveEventRegistry.Configure(reference);
    }

    /// <summary>
    /// A click the host consumes through Configure is ignored, and so is a click while the preview
    /// is empty. An empty offset can therefore never be confirmed.
    /// </summary>
    private void OnClicked(CurveShape preview)
    {
        if (_pluginHost.Configure(System.Windows.Forms.Cursor.Position))
            return;

        if (!preview.GetCurves().Any())
            return;

        _curvesSelected = true;
        _workflow.Start();
    }

    /// <summary>
    /// Draws the hovered curves and rebuilds the preview from their offset. It runs both when the
    /// registry's curves change and when the side switches.
    /// </summary>
    private void OnCurvesChanged(IList<Curve> curves, CurveShape preview)
    {
        _drawingServer.Render(curves);
        var reference = _curveEventRegistry.Boundary();
        var offsetCurves = GetOffsetCurves(reference, curves);
        preview.Regenerate(offsetCurves, null);
    }

    /// <summary>
    /// Returns an empty list when any input is missing, the sign is 0, or Revit cannot build or
    /// offset the loop. Only the first group returned by OrderCurves is offset.
    /// </summary>
    private IList<Curve> GetOffsetCurves(Reference selectedReference, IList<Curve> curves)
    {
        if (selectedReference == null)
            return new List<Curve>();

        if (_pluginHost.GetOffsetValue() is not { } offsetValue)
            return new List<Curve>();

        var orderedCurves = GeomUtils.OrderCurves(curves).FirstOrDefault();
        var referenceCurve = _directShapeManager.FindCurve(selectedReference);
        if (referenceCurve == null)
            return new List<Curve>();

        // For example, with an offset value of 2 and side -1, a reference that matches a reversed
        // loop curve gives sign 1, so the loop is offset by +2.
        var sign = GetCurveSign(orderedCurves, referenceCurve, _offsetSide);
        if (sign == 0)
            return new List<Curve>();

        try
        {
            // CurveLoop.Create throws when the ordered curves are not contiguous. The catch turns
            // that, and any offset failure, into no curves.
            var loop = CurveLoop.Create(orderedCurves);
            // The offset is taken about the global Z axis, not about the view's work plane.
            return CurveLoop.CreateViaOffset(loop, sign * offsetValue, XYZ.BasisZ).ToList();
        }
        catch
        {
            return new List<Curve>();
        }
    }

    /// <summary>
    /// A loop curve that matches the reference directly keeps the side. A match only when reversed
    /// flips it, because the loop runs against the reference direction. No match gives 0, which
    /// suppresses the offset.
    /// </summary>
    private int GetCurveSign(IList<Curve> curves, Curve referenceCurve, int side)
    {
        if (curves.Any(a => IsSameCurve(a, referenceCurve)))
            return side;

        if (curves.Select(a => a.CreateReversed()).Any(a => IsSameCurve(a, referenceCurve)))
            return -side;

        return 0;
    }

    private bool IsSameCurve(Curve first, Curve second)
    {
        return first.GetType() == second.GetType() && HaveSamePoints(first, second);
    }

    /// <summary>
    /// Compares tessellation points one by one with IsAlmostEqualTo. A reversed curve yields its
    /// points in reverse order, so it matches only after CreateReversed. Different point counts
    /// never match.
    /// </summary>
    private bool HaveSamePoints(Curve first, Curve second)
    {
        var points = first.Tessellate();
        var otherPoints = second.Tessellate();
        return points.Count == otherPoints.Count && points.Select((a, i) => a.IsAlmostEqualTo(otherPoints[i])).All(a => a);
    }

    private void ProcessGraphical()
    {
        var selectedReference = PickCurve();
        if (selectedReference is null)
            return;

        // A null value covers both a cancelled pick and a near-zero distance.
        var offsetValue = PickOffsetValueGraphically(selectedReference);
        if (offsetValue is null)
            return;

        ProcessSelectedCurve(selectedReference, offsetValue.Value, InputMode.Graphical);
    }

    private double? PickOffsetValueGraphically(Reference selectedReference)
    {
        // HideCurve changes the document only so the curve is out of the way while picking. The
        // rollback discards that change, and the view is saved before the rollback and restored
        // after it.
        using var transaction = new Transaction(_document);
        transaction.Start(StringCache.Get(1629212973));
        HideCurve(selectedReference);
        var offsetValue = GetOffsetValue(selectedReference);
        _viewNavigator.Save(_uiDocument);
        transaction.RollBack();
        _viewNavigator.Restore();
        return offsetValue;
    }

    private double? GetOffsetValue(Reference selectedReference)
    {
        var firstPoint = PickFirstPoint();
        if (firstPoint == null)
            return null;

        // The first picked point is projected, so both distances are measured in the same plane.
        var origin = _viewProjector.Project2(firstPoint);
        var distance = MeasureOffset(selectedReference, origin);
        if (!distance.HasValue)
            return null;

        // Distances below 1e-05 in magnitude count as no offset, which ends the operation.
        if (Math.Abs(distance.Value) < 1e-05)
            return null;

        return distance;
    }

    private void HideCurve(Reference reference)
    {
        _lineDrawer.Draw(_document.GetElement(reference) as DirectShape);
        _document.Regenerate();
    }

    private double? MeasureOffset(Reference selectedReference, XYZ startPoint)
    {
        var curve = _directShapeManager.FindCurve(selectedReference);
        var workPlane = _viewProjector.Project8();
        // The signed distance of the start point is the baseline, so the result is the change
        // between the two points. With a start at +1.0 and a second point at +3.5, the delta is
        // 2.5 before AlignSign.
        var baseDistance = GetSignedDistance(startPoint, curve, workPlane.BasisZ);
        var preview = new DistancePreview(_uiApplication);
        Action<System.Drawing.Point> mouseMoved = point => OnPreviewMouseMoved(point, preview, curve, baseDistance, startPoint, workPlane);

        try
        {
            preview.Activate();
            preview.ApplyToUi();
            // The registered callbacks deactivate and update the mouse hook, strings and toggle
            // state when the preview's model changes or a model is added.
            preview.AddModelChanged(new Action(_mouseHook.Deactivate));
            preview.AddModelAdded(new Action<bool>(_mouseHook.Update));
            _mouseHook.Activate();
            _mouseHook.PointChanged += mouseMoved;
            preview.AddModelChanged(new Action(_localizedStrings.Clear));
            preview.AddModelAdded(new Action<bool>(_localizedStrings.Load));
            _localizedStrings.Reset();
            _toggleState.SetEnabled(_uiApplication, false);
            preview.AddModelChanged(new Action(_toggleState.Refresh));
            preview.AddModelAdded(new Action<bool>(_toggleState.SetEnabled));

            var point = PickSecondPoint(preview, curve, baseDistance, startPoint, workPlane);
            var distance = GetSignedDistance(point, curve, workPlane.BasisZ) - baseDistance;
            return AlignSign(distance);
        }
        catch
        {
            // Cancelling the point pick can still yield a value when the preview holds a typed
            // distance. Only when it holds none is the cancel handled.
            var typedDistance = GetTypedDistance(preview);
            if (typedDistance.HasValue)
                return AlignSign(typedDistance.Value);

            HandlePickCancelled();
            return null;
        }
        finally
        {
            _toggleState.SetEnabled();
            preview.RemoveModelChanged(new Action(_toggleState.Refresh));
            preview.RemoveModelAdded(new Action<bool>(_toggleState.SetEnabled));
            _localizedStrings.Clear();
            _mouseHook.PointChanged -= mouseMoved;
            _mouseHook.Deactivate();
            preview.RefreshView();
            preview.Deactivate();
        }
    }

    /// <summary>
    /// Picks repeat while the pick status is Preview, each one only refreshing the preview. The
    /// first pick with any other status ends the loop and supplies the point.
    /// </summary>
    private XYZ PickSecondPoint(DistancePreview preview, Curve curve, double baseDistance, XYZ startPoint, Transform workPlane)
    {
        while (true)
        {
            _modifierManager.Apply(PickStatus.None);
            var message = _translator.Translate2(MultiLangKey.MsgSelectSecondPoint);
            var point = _selection.PickPoint(message);
            if (!_modifierManager.GetPickStatus().Equals(PickStatus.Preview))
                return point;

            UpdatePreview(point, preview, curve, baseDistance, startPoint, workPlane);
        }
    }

    /// <summary>
    /// Keeps the distance when it has the same sign as _lastOffset and negates it otherwise,
    /// including when _lastOffset is zero. With a delta of 2.5 the preview stored -2.5, the product
    /// is negative and -2.5 is returned. That matches the preview's CreateOffset(-delta).
    /// </summary>
    private double? AlignSign(double distance)
    {
        return distance * _lastOffset > 0d ? distance : -distance;
    }

    /// <summary>
    /// A screen point the host consumes is ignored. Otherwise it becomes a model point, and a line
    /// along the view direction through it is projected into the work plane.
    /// </summary>
    private void OnPreviewMouseMoved(System.Drawing.Point point, DistancePreview preview, Curve curve, double baseDistance, XYZ startPoint, Transform workPlane)
    {
        if (_pluginHost.Configure(point))
            return;

        var modelPoint = _pointConverter.ConvertPoint(point);
        if (modelPoint == null)
            return;

        var line = Line.CreateUnbound(modelPoint, _uiApplication.ActiveUIDocument.ActiveGraphicalView.ViewDirection);
        var projected = _viewProjector.Project5(line);
        if (projected == null)
            return;

        UpdatePreview(projected, preview, curve, baseDistance, startPoint, workPlane);
    }

    private void UpdatePreview(XYZ point, DistancePreview preview, Curve curve, double baseDistance, XYZ startPoint, Transform workPlane)
    {
        // Points within a small fixed distance of the start point are ignored, leaving both the
        // preview and _lastOffset as they were.
        if (startPoint != null && point.DistanceTo(startPoint) < 0.0032808398950131233)
            return;

        var distance = GetSignedDistance(point, curve, workPlane.BasisZ);
        var delta = distance - baseDistance;
        var offsetCurve = CreateOffset(curve, delta, workPlane);
        // Stored negated so that AlignSign gives the final offset the same direction as the curve
        // shown here.
        _lastOffset = -delta;
        preview.Regenerate(new List<Curve> { offsetCurve }.Where(a => a != null).ToList(), delta);
    }

    private Curve CreateOffset(Curve curve, double distance, Transform workPlane)
    {
        try
        {
            // The distance is negated to match the sign convention of GetSignedDistance. A failed
            // offset yields null, which is filtered out before Regenerate.
            return curve.CreateOffset(-distance, workPlane.BasisZ);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// The sign comes from the normal axis × tangent at the closest point. For a curve along X with
    /// axis Z the normal is +Y, so (5,3,0) gives +3 and (5,-3,0) gives -3. A point exactly on the
    /// curve gets a positive sign.
    /// </summary>
    private double GetSignedDistance(XYZ point, Curve curve, XYZ axis)
    {
        var projection = curve.Project(point);
        var tangent = curve.ComputeDerivatives(projection.Parameter, false).BasisX;
        var normal = axis.CrossProduct(tangent).Normalize();
        var line = Line.CreateUnbound(projection.XYZPoint, normal);
        var foot = line.Project(point).XYZPoint;
        var distance = foot.DistanceTo(projection.XYZPoint);
        var sign = Math.Sign((foot - projection.XYZPoint).DotProduct(normal));
        if (sign == 0)
            sign = 1;

        return distance * sign;
    }

    private double? GetTypedDistance(DistancePreview preview)
    {
        // The first item of the preview's view state is the typed value, or null when nothing was
        // typed.
        return preview.GetViewState().Item1;
    }

    /// <summary>
    /// Strings are reset before the pick and cleared afterwards even if the pick throws. A cancel
    /// returns null after HandlePickCancelled runs.
    /// </summary>
    private XYZ PickFirstPoint()
    {
        try
        {
            _localizedStrings.Reset();
            var message = _translator.Translate2(MultiLangKey.MsgSelectFirstPoint);
            return _selection.PickPoint(message);
        }
        catch
        {
            HandlePickCancelled();
            return null;
        }
        finally
        {
            _localizedStrings.Clear();
        }
    }

    /// <summary>
    /// The reference filter limits which elements can be picked, and any exception from the pick is
    /// treated as a cancel.
    /// </summary>
    private Reference PickCurve()
    {
        try
        {
            _modifierManager.Apply(PickStatus.None);
            var message = _translator.Translate2(MultiLangKey.MsgSelectCurve);
            return _selection.PickObject(ObjectType.Element, _selectionFilterFactory.CreateReferenceFilter(), message);
        }
        catch (Exception)
        {
            HandlePickCancelled();
            return null;
        }
    }

    /// <summary>
    /// An explicit cancel status returns to Modify mode. Otherwise a cancel while in Modify mode
    /// with the Offset type falls back to curve selection, and any other state is left unchanged.
    /// </summary>
    private void HandlePickCancelled()
    {
        if (_modifierManager.GetPickStatus().Equals(PickStatus.Cancelled))
        {
            _modifierManager.Apply(ModifyMode.Modify);
            return;
        }

        if (_modifierManager.GetModifyMode().Equals(ModifyMode.Modify) && _modifierManager.GetModifyType().Equals(ModifyType.Offset))
        {
            _modifierManager.Apply(ModifyMode.CurveSelection);
        }
    }

    private EnvCurveElement FindInList(Reference reference)
    {
        return _directShapeManager.FindElement(reference);
    }
}
