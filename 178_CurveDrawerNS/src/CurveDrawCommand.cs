/*
 * Moves or copies the drawer's curve elements by a vector that the user picks in the view. Consume
 * starts with the given references, or asks the user to pick curves, then loops over passes of
 * ProcessElements. Each pass shows a preview of the elements' bounding box and reads a start point
 * and an end point inside a transaction group that is rolled back. It then commits one transaction
 * that either creates translated copies (when _allow is set) or reshapes the originals. The end
 * point of one pass is kept in _saveStartPoint and becomes the start of the next pass, so repeated
 * copies chain from point to point.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.SelectionProviderNS;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.MultilangManagerNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed partial class CurveDrawCommand : IReferenceConsumer
{
    /// <summary>
    /// Takes the document and the selection from the application and the services from the
    /// drawer's container.
    /// </summary>
    public CurveDrawCommand(UIApplication uiApplication, bool allow)
    {
        this._viewProjector = ServiceLocator.Get<IViewProjector>();
        this._selection = uiApplication.ActiveUIDocument.Selection;
        this._doc = uiApplication.ActiveUIDocument.Document;
        this._allow = allow;
        this._uiApp = uiApplication;
        this._pluginHost = ServiceLocator.Get<IPluginHost>();
        this._toolConfigurator = ServiceLocator.Get<IToolConfigurator>();
        this._directShapeManager = ServiceLocator.Get<IDirectShapeManager>();
        this._localizedStrings = ServiceLocator.Get<ILocalizedStrings>();
        this._pointPicker = ServiceLocator.Get<IPointConverter>();
        this._mouseHookService = ServiceLocator.Get<MouseHookService>();
        this._curveTypeSelector = ServiceLocator.Get<ICurveTypeSelector>();
        this._workflow = ServiceLocator.Get<IWorkflow>();
        this._activeViewAlignmentRetainer = ServiceLocator.Get<IViewNavigator>();
        this._lineDrawer = ServiceLocator.Get<ILineDrawer>();
        this._elementRemover = ServiceLocator.Get<IElementRemover>();
        this._changeNotifier = ServiceLocator.Get<ChangeNotifier>();
        this._workPlaneManager = ServiceLocator.Get<DocumentPointWriter>();
        this._multilanguageErrorService = ServiceLocator.Get<IMultiLangTranslator>();
    }

    private readonly IViewProjector _viewProjector;
    private readonly Selection _selection;
    private readonly Document _doc;
    /// <summary>
    /// When true, each pass creates new elements instead of reshaping the originals, and the
    /// Consume loop may run again.
    /// </summary>
    private readonly bool _allow;
    private readonly UIApplication _uiApp;
    private readonly IPluginHost _pluginHost;
    /// <summary>
    /// Projected end point of the last successful pass. While it is set, CalculateOffset skips the
    /// start-point prompt.
    /// </summary>
    private XYZ _saveStartPoint;
    private readonly IToolConfigurator _toolConfigurator;
    private readonly IDirectShapeManager _directShapeManager;
    private readonly ILocalizedStrings _localizedStrings;
    private readonly IPointConverter _pointPicker;
    private readonly MouseHookService _mouseHookService;
    private readonly ICurveTypeSelector _curveTypeSelector;
    private readonly IWorkflow _workflow;
    private readonly IViewNavigator _activeViewAlignmentRetainer;
    private readonly ILineDrawer _lineDrawer;
    /// <summary>
    /// Reset on each Consume call. StartDrawing deletes these ids when its transaction fails to
    /// commit.
    /// </summary>
    private IList<ElementId> drawnElementsIds;
    private readonly IElementRemover _elementRemover;
    private readonly ChangeNotifier _changeNotifier;
    private readonly DocumentPointWriter _workPlaneManager;
    private readonly IMultiLangTranslator _multilanguageErrorService;

    /// <summary>
    /// Each pass feeds the elements it produced into the next pass, so copying moves the newest
    /// copies. The loop ends when there is nothing to process, when a pass returns nothing
    /// (cancelled pick, zero offset or failed commit), when _allow is false (a single move), or
    /// when the host's chain is not active.
    /// </summary>
    public void Consume(IList<Reference> circlesRefs)
    {
        drawnElementsIds = new List<Autodesk.Revit.DB.ElementId>();
        // With no incoming references the user is asked to pick. A cancelled pick gives an empty
        // list, which leaves the loop at once.
        IList<Element> e = circlesRefs.Any() ? circlesRefs.Select(_doc.GetElement).ToList() : GetRooms();
        while (true)
        {
            if (!e.Any())
            {
                break;
            }

            e = this.ProcessElements(e);
            if (!e.Any())
            {
                break;
            }

            if (!_allow)
            {
                break;
            }

            if (!_pluginHost.IsChainActive())
            {
                break;
            }
        }
    }

    private void CompletePicking()
    {
        _curveTypeSelector.Apply(PickStatus.Completed);
        _workflow.Start();
    }

    private IList<Element> ProcessElements(IList<Element> elements)
    {
        IList<Autodesk.Revit.DB.Element> result;
        // A null box means the elements yielded no tessellated points, so there is nothing to
        // preview and the pass returns empty.
        BoundingBoxXYZ elementsBoundingBox = GetElementsBoundingBox(elements);
        if (elementsBoundingBox is null)
        {
            result = new List<Autodesk.Revit.DB.Element>();
        }
        else
        {
            var previewTool = new CurvePreviewTool(_uiApp);
            try
            {
                XYZ offset = PickOffset(previewTool, elementsBoundingBox, elements);
                if (offset is null)
                {
                    result = new List<Autodesk.Revit.DB.Element>();
                }
                else
                {
                    result = StartDrawing(elements, offset, _allow);
                }
            }
            finally
            {
                // Deactivating in finally removes the preview even when picking or drawing throws.
                previewTool.Deactivate();
            }
        }

        return result;
    }

    private XYZ PickOffset(CurvePreviewTool previewTool, BoundingBoxXYZ elementsBoundingBox, IList<Element> elements)
    {
        // Everything done during picking (temporary drawing, work plane) sits in this group and is
        // undone by the rollback, so only the returned offset survives.
        using (var tGroup = new TransactionGroup(_doc))
        {
            tGroup.Start("Transaction group for draw polyline");

            // Temporarily move room to reference point
            MoveTemporarilyElementsToTheReferencePoint(elements);

            XYZ offset = CalculateOffset(previewTool, elementsBoundingBox);
            // The view alignment is saved before the rollback and restored after it, so undoing
            // the temporary changes does not also reset what the user sees.
            _activeViewAlignmentRetainer.Save(_uiApp.ActiveUIDocument);

            // Restore initial element's location
            tGroup.RollBack();
            _activeViewAlignmentRetainer.Restore();
            return offset;
        }
    }

    private void MoveTemporarilyElementsToTheReferencePoint(IList<Element> elements)
    {
        using (var tx = new Transaction(_doc))
        {
            tx.Start("Temporarily move room to reference point");
            foreach (var element in elements)
            {
                // Each element is passed through an "as DirectShape" cast, which gives null for
                // any element that is not a DirectShape.
                _lineDrawer.Draw(element as DirectShape);
            }

            tx.Commit();
        }
    }

    private XYZ CalculateOffset(CurvePreviewTool previewTool, BoundingBoxXYZ elementsBoundingBox)
    {
        // The preview starts expanded over the bounding box of the elements being moved.
        previewTool.SetBaseShape(elementsBoundingBox.Min, elementsBoundingBox.Max);
        previewTool.SetCollapsed(false);
        previewTool.Activate();
        previewTool.RefreshGeometry();

        // A cancelled start pick returns null here, and the pass then ends with no offset.
        var point = _saveStartPoint ?? ManuallyPickStartPoint();
        if (point is null)
        {
            return null;
        }

        previewTool.SetStartPoint(point);
        // The work plane is set at the start point so that later picks resolve against it.
        SetWorkPlane(point);
        var endPoint = PickEndPoint(point, previewTool);
        if (endPoint is null)
        {
            return null;
        }

        var projectedStart = _viewProjector.Project2(point);
        var projectedEnd = _viewProjector.Project2(endPoint);
        // Both points are projected the same way before subtracting. For example, a start at
        // (0,0,0) and an end at (3,4,0) give an offset of (3,4,0), and the next pass starts from
        // (3,4,0).
        var offset = projectedEnd - projectedStart;
        if (offset.IsZeroLength())
        {
            // A zero offset, such as clicking on the start point again, is treated as cancel and
            // stops the loop.
            return null;
        }

        _saveStartPoint = projectedEnd;

        return offset;
    }

    /// <summary>
    /// This runs inside PickOffset's transaction group, so the group's rollback undoes this change
    /// too.
    /// </summary>
    private void SetWorkPlane(XYZ point)
    {
        using (Transaction tx = new Transaction(_doc, "Set work plane"))
        {
            tx.Start();
            _workPlaneManager.AddCurvesAt(_uiApp.ActiveUIDocument, point);
            tx.Commit();
        }
    }

    private XYZ PickEndPoint(XYZ startPoint, CurvePreviewTool previewTool)
    {
        // The same delegate instance is kept so that the exact handler added to PointChanged can
        // be removed in finally.
        Action<System.Drawing.Point> onMouseMove = point => UpdateEndPointFromCursor(point, previewTool, startPoint);
        XYZ result;
        try
        {
            previewTool.SetCollapsed(true);
            previewTool.ApplyToUi();
            previewTool.AddModelChanged(new Action(_mouseHookService.Deactivate));
            previewTool.AddModelAdded(new Action<bool>(_mouseHookService.Update));
            _mouseHookService.Activate();
            _mouseHookService.PointChanged += onMouseMove;
            previewTool.AddModelChanged(new Action(_localizedStrings.Clear));
            previewTool.AddModelAdded(new Action<bool>(_localizedStrings.Load));
            _localizedStrings.Reset();
            string msg = _multilanguageErrorService.Translate2(MultiLangKey.MsgClickEndPoint);
            XYZ pickedPoint = _selection.PickPoint(msg);
            // A point built from a length held in the preview's view state takes precedence over
            // the clicked point. The clicked point is used only when no such length or preview end
            // point exists.
            result = GetViewDirectionFromTwoPoints(previewTool, startPoint) ?? pickedPoint;
        }
        catch
        {
            // If PickPoint throws, for example on cancel, a length-based end point can still
            // finish the pass. Otherwise the result is null.
            result = GetViewDirectionFromTwoPoints(previewTool, startPoint);
        }
        finally
        {
            // Cleanup mirrors the setup: the prompt state is cleared, the cursor handler is
            // detached and the hook is switched off before the view is refreshed.
            _localizedStrings.Clear();
            _mouseHookService.PointChanged -= onMouseMove;
            _mouseHookService.Deactivate();
            previewTool.RefreshView();
        }

        return result;
    }

    private void UpdateEndPointFromCursor(System.Drawing.Point point, CurvePreviewTool previewTool, XYZ basePoint)
    {
        // When the host consumes the cursor position, the preview is left unchanged.
        if (_pluginHost.Configure(point))
        {
            return;
        }

        var res = _pointPicker.ConvertPoint(point);
        if (res is null)
        {
            return;
        }

        // The screen position becomes a line through the converted point along the view direction,
        // and that line is projected back to a single model point.
        var line = Line.CreateUnbound(res, _uiApp.ActiveUIDocument.ActiveGraphicalView.ViewDirection);
        var result = _viewProjector.Project5(line);
        if (result is null)
        {
            return;
        }
        else if (basePoint != null && result.DistanceTo(basePoint) < 1.0 / 304.8)
        {
            return;
        }
        else
        {
            previewTool.UpdateEndPoint(result);
        }
    }

    private XYZ GetViewDirectionFromTwoPoints(CurvePreviewTool previewTool, XYZ point)
    {
        double? length = previewTool.GetViewState().Item1;
        if (!length.HasValue)
        {
            return null;
        }

        var endPoint = previewTool.GetEndPoint();
        if (endPoint is null)
        {
            return null;
        }

        // The end point lies along the direction from the start toward the preview end point, at
        // the fixed length. For example, start (0,0,0), preview end (2,0,0) and length 5 give
        // (5,0,0).
        return point + (endPoint - point).Normalize() * length.Value;
    }

    private BoundingBoxXYZ GetElementsBoundingBox(IList<Element> elements)
    {
        // The points of every element's tessellated curve are gathered into one list, so the box
        // covers all selected elements together.
        var points = elements.SelectMany(GetMeshFromElement).ToList(); //getting all points into one list

        if (!points.Any())
        {
            return null;
        }

        var xMin = points.Min(p => p.X);
        var yMin = points.Min(p => p.Y);
        var zMin = points.Min(p => p.Z);
        var xMax = points.Max(p => p.X);
        var yMax = points.Max(p => p.Y);
        var zMax = points.Max(p => p.Z);

        // The axis-aligned box is taken from the extremes on each axis. Points (0,0,0), (2,1,0)
        // and (1,3,5) give a Min of (0,0,0) and a Max of (2,3,5).
        var newMin = new XYZ(xMin, yMin, zMin);
        var newMax = new XYZ(xMax, yMax, zMax);

        var boundingBox = new BoundingBoxXYZ
        {
            Min = newMin,
            Max = newMax,
        };
        return boundingBox;
    }

    private IList<XYZ> GetMeshFromElement(Element e)
    {
        var points = _directShapeManager.GetCurve(e.Id).Tessellate();
        return points;
    }

    private IList<Element> StartDrawing(
        IList<Element> elements,
        XYZ offset,
        bool allow)
    {
        // When the plugin host is active, the curves are translated one to one instead of going
        // through the batch builder.
        var doNotWatchOnlyChanges = IsAllScheme();
        var curveElement = new List<EnvCurveElement>();
        var curves = new List<CurvesChangedArgs>();
        var result = new List<Autodesk.Revit.DB.Element>();
        using (var ot = new Autodesk.Revit.DB.Transaction(_doc))
        {
            ot.Start("Complete a task");
            // Every curve is moved by the same translation, the offset picked in this pass.
            var transform = Transform.CreateTranslation(offset);
            var (origElements, roomCurves, origRefs) = this.GetBasicElementsAndCurves(elements, doNotWatchOnlyChanges, allow, transform);
            foreach (var tuple in origElements)
            {
                // Primary pairs produce output elements that are also returned. These returned
                // elements are what the next pass works on.
                var envCurveElement = CreateOutputElement(tuple.Item1 as DirectShape, allow, tuple.Item2);
                if (allow)
                {
                    curveElement.Add(envCurveElement);
                }
                else
                {
                    // When reshaping in place, a change record is built for the reshaped element
                    // and its curve, to be raised after commit.
                    curves.Add(new CurvesChangedArgs(
                        _directShapeManager.FindElement(new Reference(tuple.Item1)),
                        _directShapeManager.GetCurve(tuple.Item1.Id),
                        tuple.Item2));
                }

                result.Add(_doc.GetElement(envCurveElement.Id));
            }

            foreach (var tuple in roomCurves)
            {
                // Secondary pairs are output and reported like primary ones but are not returned,
                // so later passes do not pick them up.
                var envCurveElement = CreateOutputElement(tuple.Item1 as DirectShape, allow, tuple.Item2);
                if (allow)
                {
                    curveElement.Add(envCurveElement);
                }
                else
                {
                    curves.Add(new CurvesChangedArgs(
                        _directShapeManager.FindElement(new Reference(tuple.Item1)),
                        _directShapeManager.GetCurve(tuple.Item1.Id),
                        tuple.Item2));
                }
            }

            // The ids returned by the split step are removed only when it returned any.
            if (origRefs.Any())
            {
                _elementRemover.RemoveElements(_doc, origRefs);
            }

            var status = ot.Commit();
            if (status.Equals(TransactionStatus.Committed))
            {
                // Notifications are raised only after a successful commit, so listeners see
                // committed elements.
                _toolConfigurator.Complete();
                if (curveElement.Any())
                {
                    _changeNotifier.RaiseCurvesChanged(curveElement);
                }

                if (curves.Any())
                {
                    _changeNotifier.RaiseCurvesChanged(curves);
                }

                return result;
            }

            // On a failed commit, the tracked ids are deleted and an empty list is returned, which
            // ends the Consume loop.
            _directShapeManager.DeleteElements(drawnElementsIds);

            return new List<Autodesk.Revit.DB.Element>();
        }
    }

    private (IList<(Element, Autodesk.Revit.DB.Curve)>, IList<(Element, Autodesk.Revit.DB.Curve)>, IList<ElementId>)
        GetBasicElementsAndCurves(
            IList<Autodesk.Revit.DB.Element> origElement,
            bool doNotWatchOnlyChanges,
            bool allow,
            Transform transform)
    {
        // Copying, or an active host, uses the one-to-one translation. Otherwise the batch builder
        // decides the primary pairs, the secondary pairs and the ids to remove.
        if (doNotWatchOnlyChanges || allow)
        {
            var (origElements, roomCurves, origRefs) =
                this.SplitCurvesToSimpleRoomWithCurves(origElement, transform);
            return (origElements, roomCurves, origRefs);
        }

        else
        {
            var res =
                SplitCurvesToConstantCurves(origElement, transform);
            return res;
        }
    }

    private (IList<(Element, Autodesk.Revit.DB.Curve)>, IList<(Element, Autodesk.Revit.DB.Curve)>, IList<Autodesk.Revit.DB.ElementId>)
        SplitCurvesToConstantCurves(IList<Autodesk.Revit.DB.Element> origElement, Transform transform)
    {
        // The builder works from references to the original elements and applies the translation
        // while building its record store.
        CurveRecordStore res = new CurveBatchBuilder(_doc, origElement.Select(x => new Autodesk.Revit.DB.Reference(x)).ToList())
            .Build(transform);
        var result = (res.GetPrimaryPairs(), res.GetSecondaryPairs(), res.GetElementIds());
        return result;
    }

    private (IList<(Autodesk.Revit.DB.Element, Autodesk.Revit.DB.Curve)>, IList<(Autodesk.Revit.DB.Element, Autodesk.Revit.DB.Curve)>, IList<ElementId>)
        SplitCurvesToSimpleRoomWithCurves(IList<Autodesk.Revit.DB.Element> origElements, Transform transform)
    {
        List<(Autodesk.Revit.DB.Element, Autodesk.Revit.DB.Curve)> res = new List<(Autodesk.Revit.DB.Element, Autodesk.Revit.DB.Curve)>();
        foreach (var e in origElements)
        {
            var matchCurve = _directShapeManager.GetCurve(e.Id);
            var transformedCurve = matchCurve.CreateTransformed(transform);
            res.Add((e, transformedCurve));
        }

        // The one-to-one path has no secondary pairs and nothing to remove, so both of those lists
        // are empty.
        return (res, new List<(Autodesk.Revit.DB.Element, Autodesk.Revit.DB.Curve)>(), new List<ElementId>());
    }

    private bool IsAllScheme()
    {
        var result = _pluginHost.IsActive();
        return result;
    }

    private EnvCurveElement CreateOutputElement(
        DirectShape dsElement,
        bool levelsShouldBeExtended,
        Autodesk.Revit.DB.Curve transformedCurve)
    {
        // In copy mode a new element is made from the translated curve and dsElement is left as it
        // was. Otherwise dsElement itself is reshaped and looked up again by reference.
        if (levelsShouldBeExtended)
        {
            return _directShapeManager.CreateElement(transformedCurve);
        }

        _directShapeManager.UpdateShape(dsElement, transformedCurve);
        return _directShapeManager.FindElement(new Reference(dsElement));
    }

    private XYZ ManuallyPickStartPoint()
    {
        // Any exception from the pick, including a cancel, yields null. The prompt state is reset
        // before the pick and cleared afterwards either way.
        try
        {
            _localizedStrings.Reset();
            string msg = _multilanguageErrorService.Translate2(MultiLangKey.MsgClickStartPoint);
            return _selection.PickPoint(msg);
        }
        catch
        {
            return null;
        }
        finally
        {
            _localizedStrings.Clear();
        }
    }

    /// <summary>
    /// The drawer's curves picked by the user to move or copy; none when the pick is cancelled.
    /// </summary>
    private IList<Element> GetRooms()
    {
        try
        {
            return _selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, ServiceLocator.Get<SelectionFilterFactory>().CreateReferenceFilter())
                .Select(_doc.GetElement).ToList();
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        {
            return new List<Element>();
        }
    }
}
