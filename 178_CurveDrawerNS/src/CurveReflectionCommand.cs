/*
 * Mirrors the drawer's curve elements across an axis that the user either draws from two points or
 * picks on existing geometry, moving the curves or creating reflected copies. Consume gets the
 * references, either given or picked. PickMirrorAxis then obtains the axis inside a transaction
 * that is always rolled back, so the helper curves drawn for the pick leave no trace. Mirror
 * applies the reflection in a separate committed transaction. The ModifyType passed at
 * construction chooses between drawing and picking the axis, and a cancelled pick or a null axis
 * ends the command before anything is changed.
 */
using CurveDrawerNS.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.MultilangManagerNS;
using CurveDrawerNS.Entities.SelectionProviderNS;
using CurveDrawerNS.Misc;
using Point = System.Drawing.Point;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed partial class CurveReflectionCommand : IReferenceConsumer
{
    /// <summary>
    /// The mirror tool as the modify chain creates it: the document, selection and services are
    /// taken from the application and the drawer's container; it runs in Modify mode.
    /// </summary>
    public CurveReflectionCommand(UIApplication uiApp, ModifyType modifyType)
        : this(ServiceLocator.Get<ICurveTypeSelector>(), ServiceLocator.Get<IPluginHost>(), ServiceLocator.Get<IViewProjector>(),
            ServiceLocator.Get<SelectionFilterFactory>(), ServiceLocator.Get<ICurveResolver>(), uiApp.ActiveUIDocument.Document, uiApp,
            modifyType, uiApp.ActiveUIDocument.Selection, ModifyMode.Modify, ServiceLocator.Get<IToolConfigurator>(),
            ServiceLocator.Get<IDirectShapeManager>(), ServiceLocator.Get<ILocalizedStrings>(), ServiceLocator.Get<IPointConverter>(),
            ServiceLocator.Get<MouseHookService>(), ServiceLocator.Get<IWorkflow>(), ServiceLocator.Get<IViewNavigator>(),
            ServiceLocator.Get<ILineDrawer>(), ServiceLocator.Get<ChangeNotifier>(), ServiceLocator.Get<DocumentPointWriter>(),
            ServiceLocator.Get<IToggleState>(), ServiceLocator.Get<IMultiLangTranslator>())
    {
    }

    private readonly ICurveTypeSelector _curveTypeSelector;
    private readonly IPluginHost _pluginHost;
    private readonly IViewProjector _viewProjector;
    private readonly SelectionFilterFactory _selectionFilterFactory;
    private readonly ICurveResolver _curveResolver;
    private readonly Document _doc;
    private readonly UIApplication _uiApp;
    private readonly ModifyType _modifyType;
    private readonly Autodesk.Revit.UI.Selection.Selection _selection;
    /// <summary>
    /// Compared with the selector's current mode when the second-point pick fails. The constructor
    /// used by the modify chain always passes ModifyMode.Modify.
    /// </summary>
    private readonly ModifyMode _sketchMode;
    private readonly IToolConfigurator _toolConfigurator;
    private readonly IDirectShapeManager _directShapeManager;
    private readonly ILocalizedStrings _localizedStrings;
    private readonly IPointConverter _pointConverter;
    private readonly MouseHookService _mouseHook;
    private readonly IWorkflow _workflow;
    private readonly IViewNavigator _viewNavigator;
    private readonly ILineDrawer _lineDrawer;
    private readonly ChangeNotifier _changeNotifier;
    private readonly DocumentPointWriter _pointWriter;
    private readonly IToggleState _toggleState;
    private readonly IMultiLangTranslator _translator;

    public CurveReflectionCommand(
        ICurveTypeSelector curveTypeSelector,
        IPluginHost pluginHost,
        IViewProjector viewProjector,
        SelectionFilterFactory selectionFilterFactory,
        ICurveResolver curveResolver,
        Document doc,
        UIApplication uiApp,
        ModifyType modifyType,
        Autodesk.Revit.UI.Selection.Selection selection,
        ModifyMode sketchMode,
        IToolConfigurator toolConfigurator,
        IDirectShapeManager directShapeManager,
        ILocalizedStrings localizedStrings,
        IPointConverter pointConverter,
        MouseHookService mouseHook,
        IWorkflow workflow,
        IViewNavigator viewNavigator,
        ILineDrawer lineDrawer,
        ChangeNotifier changeNotifier,
        DocumentPointWriter pointWriter,
        IToggleState toggleState,
        IMultiLangTranslator translator
    )
    {
        _curveTypeSelector = curveTypeSelector;
        _pluginHost = pluginHost;
        _viewProjector = viewProjector;
        _selectionFilterFactory = selectionFilterFactory;
        _curveResolver = curveResolver;

        _doc = doc;
        _uiApp = uiApp;
        _modifyType = modifyType;
        _selection = selection;
        _sketchMode = sketchMode;
        _toolConfigurator = toolConfigurator;

        _directShapeManager = directShapeManager;
        _localizedStrings = localizedStrings;
        _pointConverter = pointConverter;
        _mouseHook = mouseHook;
        _workflow = workflow;
        _viewNavigator = viewNavigator;
        _lineDrawer = lineDrawer;
        _changeNotifier = changeNotifier;
        _pointWriter = pointWriter;
        _toggleState = toggleState;
        _translator = translator;
    }

    public void Consume(IList<Reference> x)
    {
        // An empty incoming list means nothing was preselected, so the user is asked to pick. A
        // cancelled pick gives an empty list and the command stops at the next check.
        var refs = x.Any() ? x : PickCurves();

        if (!refs.Any()) return;

        var selCurves = refs.Select(_doc.GetElement).ToList();

        var mirrAxis = PickMirrorAxis(selCurves);

        if (mirrAxis is null) return;

        // The copy flag is true only when the option bar's copy option is visible and checked;
        // otherwise the originals are moved.
        Mirror(selCurves, mirrAxis, _pluginHost.IsCopyModify());
    }

    private Line PickMirrorAxis(IList<Element> selCurves)
    {
        // This transaction exists only so that highlight curves and the helper plane can be drawn
        // during the picks; it is rolled back below, not committed.
        using var tr = new Transaction(_doc);

        tr.Start(nameof(PickMirrorAxis));

        StripCurves(selCurves);

        var mirrAxis = GetMirrorAxisVariant();

        // The view state is captured while the helpers still exist, and it is restored only after
        // the rollback has removed them.
        _viewNavigator.Save(_uiApp.ActiveUIDocument);

        tr.RollBack();

        _viewNavigator.Restore();

        return mirrAxis;
    }

    private void StripCurves(IList<Element> selCurves)
    {
        foreach (var curve in selCurves)
        {
            // Each element is handed over as a DirectShape; an element of any other type reaches
            // the drawer as null.
            _lineDrawer.Draw(curve as DirectShape);
        }

        // Regenerating makes the drawn highlights visible before the user is prompted for the
        // axis.
        _doc.Regenerate();
    }

    private Line GetMirrorAxisVariant()
    {
        // Any other modify type yields no axis, so Consume returns without mirroring.
        return _modifyType switch
        {
            ModifyType.MirrorByDrawing => PickMirrorPoints(),
            ModifyType.MirrorByPicking => PickMirrorAxis(),
            _ => null
        };
    }

    private void StopSketching()
    {
        _curveTypeSelector.Apply(PickStatus.None);
        _workflow.Start();
    }

    #region a)PickMirrorPoints

    /// <summary>
    /// Both picked points are passed through Project2 before the bound line is made, so the axis is
    /// built from projected points. A cancelled pick at either step, or two projections closer than
    /// the short-curve tolerance, gives null.
    /// </summary>
    private Line PickMirrorPoints()
    {
        var firstPoint = PickFirstPoint();

        if (firstPoint is null) return null;

        var perpFirstPoint = _viewProjector.Project2(firstPoint);

        // The helper curves are drawn at the unprojected first point and disappear when the
        // surrounding transaction is rolled back.
        DrawPerpPlane(firstPoint);

        var secondPoint = PickSecondPoint(perpFirstPoint);

        if (secondPoint == null)
        {
            return null;
        }

        var perpSecondPoint = _viewProjector.Project2(secondPoint);

        return CreateBound(perpFirstPoint, perpSecondPoint);
    }

    private void DrawPerpPlane(XYZ point)
    {
        _pointWriter.AddCurvesAt(_uiApp.ActiveUIDocument, point);
        _doc.Regenerate();
    }

    private XYZ PickSecondPoint(XYZ firstPoint)
    {
        var previewDrawer = new CurveShape(_uiApp);

        var transform = _viewProjector.Project8();

        // The handler is kept in a variable so that the same delegate can be unsubscribed in the
        // finally block.
        Action<Point> onMouseMove = p => SketchSelectCurve(p, previewDrawer, firstPoint, transform);

        try
        {
            previewDrawer.Activate();
            previewDrawer.SetCollapsed(false);
            previewDrawer.ApplyLineStyle(LineStyle.Dimension, true);

            _mouseHook.Activate();
            _mouseHook.PointChanged += onMouseMove;

            _localizedStrings.Reset();

            // The toggle is disabled for the whole pick and re-enabled in finally, whether the
            // pick succeeds, is cancelled or throws.
            _toggleState.SetEnabled(_uiApp, false);

            return PickChainPoint(previewDrawer, firstPoint, transform);
        }
        catch
        {
            // Any exception, such as a cancelled pick, lands here. The selector is switched to
            // CurveSelection only if it is still in the mode this command was built with, and no
            // axis is returned.
            if (_curveTypeSelector.GetModifyMode().Equals(_sketchMode))
            {
                _curveTypeSelector.Apply(ModifyMode.CurveSelection);
            }

            return null;
        }
        finally
        {
            // The cleanup undoes each setup step whatever the outcome: toggle, strings, mouse
            // handler, hook and preview.
            _toggleState.SetEnabled();

            _localizedStrings.Clear();

            _mouseHook.PointChanged -= onMouseMove;
            _mouseHook.Deactivate();

            previewDrawer.Deactivate();
        }
    }

    private XYZ PickChainPoint(
        CurveShape previewDrawer,
        XYZ firstPoint,
        Transform transform
    )
    {
        // Each round sets the status to Picking and prompts for a point. If the status is anything
        // other than Sketching after the pick, that point is the answer. Otherwise the point only
        // redraws the preview and the user is prompted again.
        while (true)
        {
            _curveTypeSelector.Apply(PickStatus.Picking);

            var locale = _translator.Translate2(MultiLangKey.MsgPickEndPointReflection);

            var pickedPoint = _selection.PickPoint(locale);

            if (!_curveTypeSelector.GetPickStatus().Equals(PickStatus.Sketching))
            {
                return pickedPoint;
            }

            SketchChainPoint(pickedPoint, previewDrawer, firstPoint, transform);
        }
    }

    private void SketchSelectCurve(
        Point pickedPoint,
        CurveShape previewDrawer,
        XYZ firstPoint,
        Transform transform
    )
    {
        // A true result from Configure(Point) is taken to mean the cursor is over the option bar,
        // and the preview is left unchanged.
        if (_pluginHost.Configure(pickedPoint))
            return;

        var viewPoint = _pointConverter.ConvertPoint(pickedPoint);

        if (viewPoint is null)
            return;

        // An unbound line through the converted point along the view direction goes to Project5. A
        // null result means no usable point, and the preview is not touched.
        var viewLine = Line.CreateUnbound(viewPoint, _uiApp.ActiveUIDocument.ActiveGraphicalView.ViewDirection);

        var viewRef = _viewProjector.Project5(viewLine);

        if (viewRef is null)
            return;

        SketchChainPoint(viewRef, previewDrawer, firstPoint, transform);
    }

    private void SketchChainPoint(
        XYZ pickedPoint,
        CurveShape previewDrawer,
        XYZ firstPoint,
        Transform transform
    )
    {
        // A point closer than 1/304.8 model units to the first point is ignored, so no zero-length
        // preview line is built.
        if (firstPoint is not null && pickedPoint.DistanceTo(firstPoint) < 1 / 304.8) return;

        var chainCrvLen = _pluginHost.GetOffsetValue();

        // Null points are dropped, so without a first point the factory receives only the picked
        // point.
        var points = new List<XYZ> { firstPoint, pickedPoint }
            .Where(p => p != null)
            .ToList();

        // The factory builds Line-type curves from the points, using the view transform, the
        // offset and the radius values from the option bar. Null curves are removed before the
        // preview is regenerated.
        var crvs = new EnvironmentCurveFactory(points, EnvCurveType.Line, transform, chainCrvLen, _pluginHost.GetRadiusValue())
            .CreateCurves()
            .Where(p => p != null)
            .ToList();

        previewDrawer.Regenerate(crvs, chainCrvLen);
    }

    /// <summary>
    /// Any exception, including cancellation, gives null. The localized strings are reset before
    /// the prompt and cleared after it in every case.
    /// </summary>
    private XYZ PickFirstPoint()
    {
        try
        {
            _localizedStrings.Reset();

            var locale = _translator.Translate2(MultiLangKey.MsgPickStartPointReflection);

            return _selection.PickPoint(locale);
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

    #endregion

    private Line CreateBound(XYZ start, XYZ end)
    {
        // Revit rejects bound lines shorter than the application's short-curve tolerance, so such
        // an axis becomes null and Consume skips the mirror.
        if (start.DistanceTo(end) < _uiApp.Application.ShortCurveTolerance) return null;

        return Line.CreateBound(start, end);
    }

    #region b)PickMirrorAxis

    private Line PickMirrorAxis()
    {
        var pickedAxis = PickAxis();

        if (pickedAxis is null) return null;

        var line = ConverToLine(pickedAxis);

        return line;
    }

    private Line ConverToLine(Reference pickedAxis)
    {
        // Only the first curve resolved from the picked reference is used. If none resolves the
        // result is null, and otherwise GeomUtils.IsLikeLine decides the returned line.
        var curv = _curveResolver.Resolve(pickedAxis).FirstOrDefault();

        if (curv is null) return null;

        return GeomUtils.IsLikeLine(curv);
    }

    private Reference PickAxis()
    {
        try
        {
            _localizedStrings.Reset();

            var locale = _translator.Translate2(MultiLangKey.MsgPickAxisReflection);

            // The user picks a point on an element that passes the factory's reference filter.
            // Cancellation or any other exception returns null.
            return _selection.PickObject(ObjectType.PointOnElement, _selectionFilterFactory.CreateReferenceFilter(), locale);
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

    #endregion

    private void Mirror(IList<Element> selCurves, Line mirrAxis, bool copy)
    {
        using (var tr = new Transaction(_doc))
        {
            tr.Start(nameof(Mirror));

            var trAx = _viewProjector.Project8();

            // The mirror plane passes through the axis start point and is spanned by the axis
            // direction and the BasisZ of the Project8 transform, so points on the axis are fixed
            // by the reflection.
            var wp = Plane.CreateByOriginAndBasis(mirrAxis.GetEndPoint(0), mirrAxis.Direction, trAx.BasisZ);

            var refl = Transform.CreateReflection(wp);

            var divideRings = new List<EnvCurveElement>();
            var selCurvesOriginalToFamCurvesChanged = new List<CurvesChangedArgs>();

            foreach (var curve in selCurves)
            {
                // Elements that are not DirectShapes are skipped silently.
                if (curve is not DirectShape ds) continue;

                var nativeCurve = GetNativeCurve(ds);

                // The curve stored by the shape manager is reflected, not the shape's own
                // geometry.
                var refl2 = nativeCurve.CreateTransformed(refl);

                if (copy)
                {
                    // In copy mode a new element is created from the reflected curve and the
                    // original is left as it is.
                    var ring = _directShapeManager.CreateElement(refl2);

                    divideRings.Add(ring);
                }
                else
                {
                    // The change record is built before UpdateShape, so it holds the element, the
                    // curve stored before the update and the reflected curve.
                    selCurvesOriginalToFamCurvesChanged.Add(
                        new CurvesChangedArgs(
                            _directShapeManager.FindElement(new Reference(ds)),
                            _directShapeManager.GetCurve(ds.Id),
                            refl2
                        )
                    );

                    _directShapeManager.UpdateShape(ds, refl2);
                }
            }
            // Each notification is raised only when its list has items. Both are raised inside the
            // transaction, before it is committed.
            if (ListHelper.HasItems(divideRings))
            {
                _changeNotifier.RaiseCurvesChanged(divideRings);
            }

            if (ListHelper.HasItems(selCurvesOriginalToFamCurvesChanged))
            {
                _changeNotifier.RaiseCurvesChanged(selCurvesOriginalToFamCurvesChanged);
            }

            tr.Commit();
        }

        // The tool is completed only after the commit; an exception inside the transaction skips
        // this call.
        _toolConfigurator.Complete();
    }

    private Curve GetNativeCurve(DirectShape ds)
    {
        var cv = _directShapeManager.GetCurve(ds.Id);

        return cv;
    }

    /// <summary>
    /// The curves to mirror, picked by the user among the drawer's curves; none when the pick is
    /// cancelled.
    /// </summary>
    private IList<Reference> PickCurves()
    {
        try
        {
            // Only OperationCanceledException is caught and turned into an empty list; other
            // exceptions propagate to the caller.
            return _selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, _selectionFilterFactory.CreateReferenceFilter());
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        {
            return new List<Reference>();
        }
    }
}
