/*
 * Pastes the curves held by the copy source into the document as new curve elements, either at
 * their stored position or moved to a point the user picks. For the moved case, it first pastes
 * them at their own first start point inside a transaction group. It then lets the user pick a
 * point while a preview follows the mouse, rolls the group back and restores the view. The offset
 * from the first curve's start to the picked point is applied to every curve, and the moved copies
 * go to the change notifier inside one transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Linq;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

sealed partial class PasteCurvesCommand : IReferenceConsumer
{
    /// <summary>
    /// Takes the document and the selection from the application and the services from the
    /// drawer's container.
    /// </summary>
    public PasteCurvesCommand(UIApplication uiApplication, ModifyType modifyType)
    {
        this._uiapp = uiApplication;
        this.copiedCurve = ServiceLocator.Get<ICurveSource>();
        this._doc = uiApplication.ActiveUIDocument.Document;
        this._directShapeManager = ServiceLocator.Get<IDirectShapeManager>();
        this._curveTreeCreator = ServiceLocator.Get<ChangeNotifier>();
        this._mouseHookService = ServiceLocator.Get<MouseHookService>();
        this._pluginHost = ServiceLocator.Get<IPluginHost>();
        this._pointConverter = ServiceLocator.Get<IPointConverter>();
        this._viewProjector = ServiceLocator.Get<IViewProjector>();
        this._toolConfigurator = ServiceLocator.Get<IToolConfigurator>();
        this.modifyType = modifyType;
        this.viewNavigator = ServiceLocator.Get<IViewNavigator>();
        this.refreshData = ServiceLocator.Get<DocumentPointWriter>();
    }

    readonly UIApplication _uiapp;
    readonly ICurveSource copiedCurve;
    readonly Document _doc;
    readonly IDirectShapeManager _directShapeManager;
    readonly ChangeNotifier _curveTreeCreator;
    readonly MouseHookService _mouseHookService;
    readonly IPluginHost _pluginHost;
    readonly IPointConverter _pointConverter;
    readonly IViewProjector _viewProjector;
    readonly IToolConfigurator _toolConfigurator;
    readonly ModifyType modifyType;
    readonly IViewNavigator viewNavigator;
    readonly DocumentPointWriter refreshData;
    public void Consume(System.Collections.Generic.IList<Reference> curveRefs)
    {
        // The mode given at construction decides the action, and any mode other than these two
        // does nothing.
        switch (modifyType)
        {
            case ModifyType.Paste:
                {
                    RelocationOrBackPastes();
                    break;
                }
            case ModifyType.PasteToSamePlace:
                {
                    DirectPastes();
                    break;
                }
        }
    }
    void DirectPastes()
    {
        var curves = copiedCurve.LoadCurves();

        if (!curves.Any()) return;

        DirectPastes(curves, XYZ.Zero);
    }

    void RelocationOrBackPastes()
    {
        var curves = copiedCurve.LoadCurves();

        if (!curves.Any()) return;

        XYZ thisPoint = GetThisPoint(curves);

        var prevPoint = GetPrevPoint(curves, thisPoint);

        // A cancelled pick gives null here, and nothing is pasted.
        if (prevPoint is null) return;

        // The offset carries the first curve's start onto the pick: a start of (1,2,0) and a pick
        // of (4,6,0) give (3,4,0) for every curve.
        var delta = prevPoint - thisPoint;

        DirectPastes(curves, delta);
    }
    XYZ GetPrevPoint(System.Collections.Generic.IList<Curve> curves, XYZ thisPoint)
    {
        XYZ prevPoint;
        using (TransactionGroup tr = new TransactionGroup(_doc, "wiuofywiuef"))
        {
            tr.Start();
            // This paste is committed inside the group only so it is present while picking. The
            // rollback below removes it again.
            Paste(thisPoint);

            prevPoint = GetPoint(curves, thisPoint);

            // The view is saved while the temporary paste is still present and restored once the
            // rollback has run.
            viewNavigator.Save(_uiapp.ActiveUIDocument);

            tr.RollBack();
            viewNavigator.Restore();
            return prevPoint;
        }
    }

    void Paste(XYZ thisPoint)
    {
        using (Transaction tr = new Transaction(_doc, "wiuofywiuef"))
        {
            tr.Start();
            refreshData.AddCurvesAt(_uiapp.ActiveUIDocument, thisPoint);
            tr.Commit();
        }
    }

    private void DirectPastes(System.Collections.Generic.IList<Curve> curves, XYZ delta)
    {
        if (!curves.Any()) return;

        var matrIdentity = Transform.CreateTranslation(delta);

        var curvesMatr = curves.Select(x => x.CreateTransformed(matrIdentity)).ToList();

        using (var tr = new Transaction(_doc))
        {
            tr.Start("aufsuahfus");

            // Select is lazy, so the elements are built by the ToList call below, while the
            // transaction is still open.
            var envCurves = curvesMatr.Select(x => new EnvCurveElement(_doc, x));

            _curveTreeCreator.RaiseCurvesChanged(envCurves.ToList());

            tr.Commit();
        }
        // Runs after the commit, in both paste modes.
        _toolConfigurator.Complete();
    }

    void DirectPastes(System.Drawing.Point point, CurveShape shape, XYZ center, System.Collections.Generic.IList<Curve> curves)
    {
        // A true answer from the host skips this mouse move without touching the preview.
        if (_pluginHost.Configure(point))
            return;

        var pt = _pointConverter.ConvertPoint(point);

        if (pt is null)
            return;

        // The cursor point is cast along the view direction, and the hit from Project5 becomes
        // where the first curve's start should sit. Center is that start, so delta moves the
        // preview there.
        var line = Line.CreateUnbound(pt, _uiapp.ActiveUIDocument.ActiveGraphicalView.ViewDirection);

        var pt0 = _viewProjector.Project5(line);

        if (pt0 is null)
            return;

        var delta = pt0 - center;

        var moveMatr = Transform.CreateTranslation(delta);

        var curveMoved = curves.Select(x => x.CreateTransformed(moveMatr)).ToList();

        shape.Regenerate(curveMoved, null);
    }

    /// <summary>
    /// The point the copied curves are carried by: the start of the first curve.
    /// </summary>
    XYZ GetThisPoint(System.Collections.Generic.IList<Curve> curves)
    {
        return curves.First().GetEndPoint(0);
    }

    /// <summary>
    /// The point picked for the curves' own point while a preview of them follows the cursor;
    /// null when the pick is cancelled.
    /// </summary>
    XYZ GetPoint(System.Collections.Generic.IList<Curve> curves, XYZ thisPoint)
    {
        var shape = new CurveShape(_uiapp);
        // The handler is attached before the hooks are activated and removed in finally, so the
        // preview stops after both a pick and a cancel.
        System.Action<System.Drawing.Point> follow = point => DirectPastes(point, shape, thisPoint, curves);
        _mouseHookService.PointChanged += follow;
        _mouseHookService.Activate();
        shape.Activate();
        try
        {
            return _uiapp.ActiveUIDocument.Selection.PickPoint();
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        {
            return null;
        }
        finally
        {
            _mouseHookService.Deactivate();
            _mouseHookService.PointChanged -= follow;
            shape.Deactivate();
        }
    }
}
