using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Linq;
using CurveDrawerNS.Entities.CurveCreatorNS;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using CurveDrawerNS.Misc;

sealed partial class PasteCurvesCommand : IReferenceConsumer
{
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
        switch (modifyType)
        {
            case ModifyType.Paste:
                {
                    // Paste moves the copied curves to a picked point; PasteToSamePlace adds them
                    // unmoved.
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

        // A null point means no target was chosen and nothing is pasted.
        var prevPoint = GetPrevPoint(curves, thisPoint);

        if (prevPoint is null) return;

        // The offset runs from the curves' own point to the chosen point.
        var delta = prevPoint - thisPoint;

        DirectPastes(curves, delta);
    }
    XYZ GetPrevPoint(System.Collections.Generic.IList<Curve> curves, XYZ thisPoint)
    {
        XYZ prevPoint;
        // The temporary paste only helps choose the point; the group is rolled back so it leaves
        // nothing in the document.
        using (TransactionGroup tr = new TransactionGroup(_doc, "wiuofywiuef"))
        {
            tr.Start();
            Paste(thisPoint);

            prevPoint = GetPoint(curves, thisPoint);

            // The view is saved before rollback and restored after, so the rollback does not lose
            // the user's view.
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
            refreshData.Do(_uiapp.ActiveUIDocument, thisPoint);
            tr.Commit();
        }
    }

    private void DirectPastes(System.Collections.Generic.IList<Curve> curves, XYZ delta)
    {
        if (!curves.Any()) return;

        var matrIdentity = Transform.CreateTranslation(delta);

        // Copies are moved; the loaded curves themselves are left unchanged.
        var curvesMatr = curves.Select(x => x.CreateTransformed(matrIdentity)).ToList();

        using (var tr = new Transaction(_doc))
        {
            tr.Start("aufsuahfus");

            var envCurves = curvesMatr.Select(x => x.CreateEnvcurve());

            _curveTreeCreator.AddCurveInModel(envCurves.ToList());

            tr.Commit();
        }
        // Runs after commit, outside the transaction.
        _toolConfigurator.Configure();
    }

    void DirectPastes(System.Drawing.Point point, CurveShape shape, XYZ center, System.Collections.Generic.IList<Curve> curves)
    {
        // A true result from Configure stops the preview for this point.
        if (_pluginHost.Configure(point))
            return;

        var pt = _pointConverter.ConvertPoint(point);

        if (pt is null)
            return;

        // A line through the cursor point along the view direction is projected to find the target
        // point in the model.
        var line = Line.CreateUnbound(pt, _uiapp.ActiveUIDocument.ActiveGraphicalView.ViewDirection);

        var pt0 = _viewProjector.Project5(line);

        if (pt0 is null)
            return;

        var delta = pt0 - center;

        var moveMatr = Transform.CreateTranslation(delta);

        var curveMoved = curves.Select(x => x.CreateTransformed(moveMatr)).ToList();

        // Only the preview shape is refreshed; nothing is written to the document.
        shape.Regenerate(curveMoved, null);
    }

}
