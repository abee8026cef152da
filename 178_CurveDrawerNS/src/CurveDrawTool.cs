/*
 * Lets the user pick a sequence of points that CurveFactory2 turns into a curve of one type, and
 * previews the curve while the mouse moves. AllowSelection takes the start point from the given
 * endpoint or a fresh pick. GetPoints then runs the pick loop inside a transaction group that is
 * rolled back, with the view state saved before the rollback and restored after it. Each loop pass
 * rewrites helper shapes at the last point in its own transaction, picks the next point and
 * rebuilds the endpoint; a cancelled pick ends the loop. The built curve, endpoint and
 * capabilities are then read through the properties.
 */
#region Namespaces
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using Line = Autodesk.Revit.DB.Line;
using Point = System.Drawing.Point;
using Point3D = Autodesk.Revit.DB.XYZ;
#endregion
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveDrawTool : IElementSelectionFilter
{
    /// <summary>
    /// Takes the document and the selection from the application and the services from the
    /// drawer's container.
    /// </summary>
    public CurveDrawTool(UIApplication uiApplication, EnvCurveType curveType)
    {
        this.selection = uiApplication.ActiveUIDocument.Selection;
        this.selector = ServiceLocator.Get<ICurveTypeSelector>();
        this.uiApp = uiApplication;
        this.curveType = curveType;
        this.projector = ServiceLocator.Get<IViewProjector>();
        this.drawerFactory = ServiceLocator.Get<CurveDrawerFactory>();
        this.mouseHook = ServiceLocator.Get<MouseHookService>();
        this.localizedStrings = ServiceLocator.Get<ILocalizedStrings>();
        this.pointConverter = ServiceLocator.Get<IPointConverter>();
        this.pluginHost = ServiceLocator.Get<IPluginHost>();
        this.changeNotifier = ServiceLocator.Get<ChangeNotifier>();
        this.navigator = ServiceLocator.Get<IViewNavigator>();
        this.doc = uiApplication.ActiveUIDocument.Document;
        this.pointWriter = ServiceLocator.Get<DocumentPointWriter>();
        this.toggleState = ServiceLocator.Get<IToggleState>();
    }

    /// <summary>
    /// The last curve built by AllowSelection; null if none was built.
    /// </summary>
    private Autodesk.Revit.DB.Curve curve;
    /// <summary>
    /// Updated on every pick that yields a curve, and reset to empty while the selector is still
    /// drawing this curve type.
    /// </summary>
    private CurveEndpoint endpoint;
    private readonly Selection selection;
    private readonly ICurveTypeSelector selector;
    private readonly UIApplication uiApp;
    private readonly EnvCurveType curveType;
    private readonly IViewProjector projector;
    private readonly CurveDrawerFactory drawerFactory;
    private readonly MouseHookService mouseHook;
    private readonly ILocalizedStrings localizedStrings;
    private readonly IPointConverter pointConverter;
    private readonly IPluginHost pluginHost;
    private readonly ChangeNotifier changeNotifier;
    private readonly IViewNavigator navigator;
    private readonly Document doc;
    private readonly DocumentPointWriter pointWriter;
    private readonly IToggleState toggleState;

    /// <summary>
    /// Returns false when no start point is picked or when CurveFactory2 builds no curve from the
    /// picked points.
    /// </summary>
    public bool AllowSelection(CurveEndpoint endpoint)
    {
        this.endpoint = endpoint;
        var startpoint = endpoint.GetEndPoint() ?? GetPoint_();
        if (startpoint == null) return false;
        var transformedPoint = projector.Project2(startpoint);
        var points = GetPoints(transformedPoint);

        curve = new CurveFactory2(points, curveType).CreateCurve();
        if (curve == null) return false;
        if (IsFreePick())
        {
            this.endpoint = CurveEndpoint.CreateEmpty();
        }
        return true;
    }

    /// <summary>
    /// The group is rolled back, so shapes written by the per-pick transactions do not remain in
    /// the document. navigator.Save runs before the rollback and Restore after it, so the view
    /// state is reapplied.
    /// </summary>
    private IList<Point3D> GetPoints(XYZ point)
    {
        using (var ts = new TransactionGroup(doc, ""))
        {
            ts.Start();

            var d = GetPoints_(point);
            navigator.Save(uiApp.ActiveUIDocument);
            ts.RollBack();
            navigator.Restore();
            return d;
        }
    }

    /// <summary>
    /// True while the selector is still in curve drawing mode for this tool's type; callers then
    /// clear the endpoint.
    /// </summary>
    private bool IsFreePick()
    {
        var a = selector.GetModifyMode() == ModifyMode.DrawCurve;
        var b = a && selector.CurveType == curveType;
        return b;
    }

    /// <summary>
    /// resultPoints starts with the projected start point and grows by one projected point per
    /// pick; the preview delegate reads the same list.
    /// </summary>
    private IList<Point3D> GetPoints_(Point3D point)
    {
        var resultPoints = new List<Point3D> { point };
        var session = drawerFactory.Create(uiApp, curveType);

        Action<Point> previewLine = p =>
        {
            PickForViewPortLine(p, session, resultPoints);
        };

        // The finally block undoes each setup step in reverse order, so the hook, strings, toggle
        // and session are released even when a pick throws.
        try
        {
            session.Activate();
            mouseHook.Activate();
            mouseHook.PointChanged += previewLine;
            localizedStrings.Reset();
            session.SetCollapsed(false);
            toggleState.SetEnabled(uiApp, false);

            while (true)
            {
                RecalculateCurvedraverill(resultPoints.LastOrDefault());

                // A null point from a failed pick ends the loop. A point that yields no curve
                // stays in the list, and picking continues.
                var v = GetPoint_(session, resultPoints);

                if (v == null) break;
                var v1 = projector.Project2(v);
                resultPoints.Add(v1);
                var a = new CurveFactory2(resultPoints, curveType).CreateCurve();
                if (a == null) continue;
                endpoint = new CurveEndpoint(a);
            }
            return resultPoints;
        }
        finally
        {
            toggleState.SetEnabled();
            localizedStrings.Clear();
            mouseHook.PointChanged -= previewLine;
            mouseHook.Deactivate();
            session.Deactivate();
        }
    }

    /// <summary>
    /// Runs as its own committed transaction inside the caller's group, and is skipped before any
    /// point exists.
    /// </summary>
    private void RecalculateCurvedraverill(Point3D point)
    {
        if (point == null) return;
        using (var ts = new Transaction(doc))
        {
            ts.Start("Recalculate curve");
            pointWriter.DeleteCreatedShapes(doc);
            pointWriter.AddCurvesAt(uiApp.ActiveUIDocument, point);
            ts.Commit();
        }
    }

    /// <summary>
    /// When the plugin host handles the screen point, no preview is drawn. Otherwise the point is
    /// cast along the view direction and projected to a model point.
    /// </summary>
    private void PickForViewPortLine(Point arg1, CurveShape session, IList<Point3D> resultPoints)
    {
        var hasPoint = pluginHost.Configure(arg1);
        if (hasPoint)
        {
            return;
        }

        var resultPoint = pointConverter.ConvertPoint(arg1);
        if (resultPoint == null) return;

        var resultLine = Line.CreateUnbound(resultPoint, uiApp.ActiveUIDocument.ActiveGraphicalView.ViewDirection);
        var resultLine1 = projector.Project5(resultLine);
        if (resultLine1 == null) return;
        PickForCurveViewPortLine(resultLine1, session, resultPoints);
    }

    /// <summary>
    /// Previews the curve through the existing points plus the candidate, without adding the
    /// candidate to the list.
    /// </summary>
    private void PickForCurveViewPortLine(Point3D resultPoint, CurveShape session, IList<Point3D> resultPoints)
    {
        var d = pluginHost.GetOffsetValue();
        var w = new CurveFactory2(resultPoints.Append(resultPoint).ToList(), curveType).CreateCurve();
        session.Regenerate(new List<Autodesk.Revit.DB.Curve>() { w }, d);
        changeNotifier.RaiseCurvesChanged(new List<Autodesk.Revit.DB.Curve>() { w });
    }

    /// <summary>
    /// Any exception from picking ends the loop with null.
    /// </summary>
    private Point3D GetPoint_(CurveShape x, List<Point3D> y)
    {
        try
        {
            return PickType(x, y);
        }
        catch
        {
            if (IsFreePick())
            {
                endpoint = CurveEndpoint.CreateEmpty();
            }
            return default;
        }
    }

    /// <summary>
    /// A pick made while the selector reports Start only refreshes the preview and asks again; any
    /// other status returns the point.
    /// </summary>
    private Point3D PickType(CurveShape x, IList<Point3D> y)
    {
        while (true)
        {
            selector.Apply(PickStatus.None);
            var v = selection.PickPoint();
            var selectorState = selector.GetPickStatus();
            if (!selectorState.Equals(PickStatus.Start))
            {
                return v;
            }

            PickForCurveViewPortLine(v, x, y);
        }
    }

    /// <summary>
    /// If the start pick fails while the selector is still drawing this curve type, the selector
    /// switches to curve selection.
    /// </summary>
    private Point3D GetPoint_()
    {
        try
        {
            localizedStrings.Reset();
            return selection.PickPoint();
        }
        catch
        {
            var a = selector.GetModifyMode().Equals(ModifyMode.DrawCurve) &&
                    selector.CurveType.Equals(curveType);
            if (a)
            {
                selector.Apply(ModifyMode.CurveSelection);
            }
            return default;
        }
        finally
        {
            localizedStrings.Clear();
        }
    }

    /// <summary>
    /// Each read builds a new one-element list holding the last built curve.
    /// </summary>
    public IList<Autodesk.Revit.DB.Curve> Curves => new List<Autodesk.Revit.DB.Curve>() { curve };
    public CurveEndpoint Endpoint => endpoint;
    public CurveTypeCapabilities Capabilities => new CurveTypeCapabilities(curveType);
    public IList<Autodesk.Revit.DB.Curve> GetCurves() => Curves;
    public CurveEndpoint GetEndpoint() => Endpoint;
    public CurveTypeCapabilities GetCapabilities() => Capabilities;
    /// <summary>
    /// Returns null, taken from PipeSettings.
    /// </summary>
    public CurveSettings GetCurveSettings() => PipeSettings;

    public CurveSettings PipeSettings => null;
}
