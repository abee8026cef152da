/*
 * Runs an interactive pick of one or two points in the active Revit view and turns them into
 * environment curves of the given type. AllowSelection drives it: PickPoint shows a live preview
 * shape fed by mouse-hook moves and preview clicks, and SecondPoint wraps the second pick in a
 * transaction group that is rolled back so the temporary start marker is not kept. The preview and
 * the final result are both built by EnvironmentCurveFactory from projected points plus the host's
 * offset and radius values. GetCurves is null until an AllowSelection call gets past its first
 * pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Misc;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveSketchTool : IElementSelectionFilter
{
    /// <summary>
    /// Takes the document and the selection from the application and the services from the
    /// drawer's container.
    /// </summary>
    public CurveSketchTool(UIApplication uiApplication, EnvCurveType curveType)
    {
        this.m_doc = uiApplication.ActiveUIDocument.Document;
        this.m_selection = uiApplication.ActiveUIDocument.Selection;
        this.m_uiApp = uiApplication;
        this.m_curveTypeSelector = ServiceLocator.Get<ICurveTypeSelector>();
        this.curveType = curveType;
        this.m_drawerFactory = ServiceLocator.Get<CurveDrawerFactory>();
        this.m_projector = ServiceLocator.Get<IViewProjector>();
        this.m_host = ServiceLocator.Get<IPluginHost>();
        this.m_localizedStrings = ServiceLocator.Get<ILocalizedStrings>();
        this.m_mouseHook = ServiceLocator.Get<MouseHookService>();
        this.m_pointConverter = ServiceLocator.Get<IPointConverter>();
        this.m_changeNotifier = ServiceLocator.Get<ChangeNotifier>();
        this.m_pointWriter = ServiceLocator.Get<DocumentPointWriter>();
        this.m_viewNavigator = ServiceLocator.Get<IViewNavigator>();
        this.m_toggleState = ServiceLocator.Get<IToggleState>();
    }

    /// <summary>
    /// Preview updates for points closer than this to the start point are skipped.
    /// </summary>
    private const double MinimalPreviewDistance = 0.0032808398950131233;

    private readonly Autodesk.Revit.DB.Document m_doc;
    private readonly Selection m_selection;
    private readonly UIApplication m_uiApp;
    private readonly ICurveTypeSelector m_curveTypeSelector;
    /// <summary>
    /// Reset to an empty endpoint at the start of each AllowSelection and not set again in the code
    /// shown.
    /// </summary>
    private CurveEndpoint m_result;
    private readonly EnvCurveType curveType;
    private readonly CurveDrawerFactory m_drawerFactory;
    /// <summary>
    /// Holds the non-null curves from the last AllowSelection that got past its first pick.
    /// </summary>
    private IList<Curve> m_curves;
    private readonly IViewProjector m_projector;
    private readonly IPluginHost m_host;
    private readonly ILocalizedStrings m_localizedStrings;
    private readonly MouseHookService m_mouseHook;
    private readonly IPointConverter m_pointConverter;
    private readonly ChangeNotifier m_changeNotifier;
    private readonly DocumentPointWriter m_pointWriter;
    private readonly IViewNavigator m_viewNavigator;
    private readonly IToggleState m_toggleState;
    /// <summary>
    /// The radius seen by the previous UpdatePreview, used to detect the radius being switched on
    /// or off between mouse moves.
    /// </summary>
    private double? m_lastRadius;

    /// <summary>
    /// Returns true only when at least one non-null curve was created; a cancelled first or second
    /// pick returns false and leaves m_curves as it was.
    /// </summary>
    public bool AllowSelection(CurveEndpoint endpoint)
    {
        m_result = CurveEndpoint.CreateEmpty();
        XYZ firstPoint = PickPoint(null);
        if (firstPoint == null)
            return false;
        firstPoint = m_projector.Project2(firstPoint);

        // A circle with a fixed radius needs only its centre, so one point suffices.
        if (CaseLinePick())
        {
            IList<Curve> curves = new EnvironmentCurveFactory(new List<XYZ>{firstPoint}, curveType, m_projector.Project8(), m_host.GetOffsetValue(), m_host.GetRadiusValue()).CreateCurves();
            m_curves = curves.Where(c => c != null).ToList();
            return m_curves.Any();
        }
        else
        {
            // For all other cases a second point is picked with the first as the preview anchor.
            XYZ secondPoint = SecondPoint(firstPoint);
            if (secondPoint == null)
                return false;
            secondPoint = m_projector.Project2(secondPoint);

            // Both points are non-null here, so the filter keeps two points.
            List<XYZ> points = new List<XYZ>{firstPoint, secondPoint}.Where(p => p != null).ToList();
            IList<Curve> curves = new EnvironmentCurveFactory(points, curveType, m_projector.Project8(), m_host.GetOffsetValue(), m_host.GetRadiusValue()).CreateCurves();
            m_curves = curves.Where(c => c != null).ToList();
            return m_curves.Any();
        }
    }

    /// <summary>
    /// Everything done during the second pick, including the start marker, is undone by the
    /// rollback.
    /// </summary>
    private XYZ SecondPoint(XYZ firstPoint)
    {
        using (TransactionGroup group = new TransactionGroup(m_doc, StringCache.GetString(1629213604)))
        {
            group.Start();
            MarkStartPoint(firstPoint);
            XYZ secondPoint = PickPoint(firstPoint);
            // The view state is saved before the rollback and restored after it, so undoing the
            // transactions does not change what the user was viewing.
            m_viewNavigator.Save(m_uiApp.ActiveUIDocument);
            group.RollBack();
            m_viewNavigator.Restore();
            return secondPoint;
        }
    }

    /// <summary>
    /// Writes visible curves at the start point inside its own transaction, which the enclosing
    /// group later rolls back.
    /// </summary>
    private void MarkStartPoint(XYZ point)
    {
        using (Transaction transaction = new Transaction(m_doc, StringCache.GetString(1629213604)))
        {
            transaction.Start();
            m_pointWriter.AddCurvesAt(m_uiApp.ActiveUIDocument, point);
            transaction.Commit();
        }
    }

    private bool CaseLinePick()
    {
        if (curveType.Equals(EnvCurveType.Circle))
            return m_host.GetRadiusValue().HasValue;
        return false;
    }

    /// <summary>
    /// A null startPoint means the first pick; otherwise the preview draws from startPoint and the
    /// toggle state is disabled while picking.
    /// </summary>
    private XYZ PickPoint(XYZ startPoint)
    {
        CurveShape shape = m_drawerFactory.Create(m_uiApp, curveType);
        Transform transform = m_projector.Project8();
        Action<System.Drawing.Point> onMouseMove = location => OnMouseMoved(location, shape, startPoint, transform);
        try
        {
            m_localizedStrings.Reset();
            m_mouseHook.Activate();
            shape.Activate();
            if (curveType.Equals(EnvCurveType.Circle))
                PrepareShape(shape, startPoint);
            // Model-changed and model-added events from the shape are wired to the mouse hook, the
            // localized strings and, on the second pick, the toggle state.
            shape.AddModelChanged(new Action(m_mouseHook.Deactivate));
            shape.AddModelAdded(new Action<bool>(m_mouseHook.Update));
            m_mouseHook.PointChanged += onMouseMove;
            shape.AddModelChanged(new Action(m_localizedStrings.Clear));
            shape.AddModelAdded(new Action<bool>(m_localizedStrings.Load));
            if (startPoint != null)
            {
                m_toggleState.SetEnabled(m_uiApp, false);
                shape.AddModelChanged(new Action(m_toggleState.Refresh));
                shape.AddModelAdded(new Action<bool>(m_toggleState.SetEnabled));
            }
            // Normal return path; the finally block removes the mouse handler and deactivates the
            // hook and shape.
            return PickUntilClick(shape, startPoint, transform);
        }
        catch
        {
            // A cancelled first pick while drawing this same curve type switches the selector back
            // to curve selection.
            if (startPoint == null
                && m_curveTypeSelector.GetModifyMode().Equals(ModifyMode.DrawCurve)
                && m_curveTypeSelector.CurveType.Equals(curveType))
            {
                m_curveTypeSelector.Apply(ModifyMode.CurveSelection);
            }

            // Even after a failed pick, a point can be recovered from the preview arc: centre
            // (0,0,0), XDirection (1,0,0) and radius 2 give (2,0,0); without a radius or an arc
            // the result is null.
            double? radius = shape.GetViewState().Item1;
            if (!radius.HasValue)
                return null;
            Arc arc = shape.GetCurves().FirstOrDefault(c => c is Arc) as Arc;
            if (arc == null)
                return null;
            return arc.Center + arc.XDirection * radius.Value;
        }
        finally
        {
            // Runs on both paths, so the hook, preview and toggle state are reset even when
            // picking throws.
            m_toggleState.SetEnabled();
            shape.RemoveModelChanged(new Action(m_toggleState.Refresh));
            shape.RemoveModelAdded(new Action<bool>(m_toggleState.SetEnabled));
            m_mouseHook.PointChanged -= onMouseMove;
            m_mouseHook.Deactivate();
            m_localizedStrings.Clear();
            shape.RefreshView();
            shape.Deactivate();
        }
    }

    /// <summary>
    /// Clicks made while the pick status is Preview only refresh the preview; the first click with
    /// any other status ends the pick.
    /// </summary>
    private XYZ PickUntilClick(CurveShape shape, XYZ startPoint, Transform transform)
    {
        while (true)
        {
            m_curveTypeSelector.Apply(PickStatus.None);
            XYZ point = m_selection.PickPoint();
            if (!m_curveTypeSelector.GetPickStatus().Equals(PickStatus.Preview))
                return point;
            UpdatePreview(point, shape, startPoint, transform);
        }
    }

    /// <summary>
    /// Converts a screen position to a model point, projects it along the view direction, and
    /// refreshes the preview; any step yielding null, or the host handling the move, ends the
    /// update.
    /// </summary>
    private void OnMouseMoved(System.Drawing.Point location, CurveShape shape, XYZ startPoint, Transform transform)
    {
        if (m_host.Configure(location))
            return;
        XYZ modelPoint = m_pointConverter.ConvertPoint(location);
        if (modelPoint == null)
            return;
        // An unbound line through the model point along the view direction lets Project5 find
        // where the cursor meets the working plane.
        Line line = Line.CreateUnbound(modelPoint, m_uiApp.ActiveUIDocument.ActiveGraphicalView.ViewDirection);
        XYZ projected = m_projector.Project5(line);
        if (projected == null)
            return;
        UpdatePreview(projected, shape, startPoint, transform);
    }

    /// <summary>
    /// Builds curves from the start point (if any) and the current point, pushes them into the
    /// preview shape, and announces them through the change notifier.
    /// </summary>
    private void UpdatePreview(XYZ point, CurveShape shape, XYZ startPoint, Transform transform)
    {
        if (startPoint != null && point.DistanceTo(startPoint) < MinimalPreviewDistance)
            return;

        double? length = m_host.GetOffsetValue();
        double? radius = m_host.GetRadiusValue();
        // For circles, the preview shape is deactivated when the radius value goes from set to
        // unset.
        if (curveType.Equals(EnvCurveType.Circle) && m_lastRadius.HasValue && !radius.HasValue)
        {
            if (shape.IsActivated())
                shape.Deactivate();
        }
        // Reactivated when the radius goes from unset to set, for example from none to 3.
        if (curveType.Equals(EnvCurveType.Circle) && !m_lastRadius.HasValue && radius.HasValue)
        {
            if (!shape.IsActivated())
                shape.Activate();
        }
        m_lastRadius = radius;

        // On the first pick startPoint is null, so only the current point is passed.
        List<XYZ> points = new List<XYZ>{startPoint, point}.Where(p => p != null).ToList();
        IList<Curve> created = new EnvironmentCurveFactory(points, curveType, transform, length, radius).CreateCurves();
        List<Curve> curves = created.Where(c => c != null).ToList();
        shape.Regenerate(curves, length);
        m_changeNotifier.RaiseCurvesChanged(curves);
    }

    /// <summary>
    /// Circle shapes are applied to the UI on the second pick and only expanded on the first.
    /// </summary>
    private void PrepareShape(CurveShape shape, XYZ startPoint)
    {
        if (startPoint != null)
            shape.ApplyToUi();
        else
            shape.SetCollapsed(false);
    }

    /// <summary>
    /// Null before any AllowSelection call has got past its first pick.
    /// </summary>
    public IList<Curve> GetCurves()
    {
        return m_curves;
    }

    public CurveEndpoint GetEndpoint()
    {
        return m_result;
    }

    public CurveTypeCapabilities GetCapabilities()
    {
        return new CurveTypeCapabilities(curveType);
    }

    /// <summary>
    /// No curve settings are provided; callers always get null.
    /// </summary>
    public CurveSettings GetCurveSettings()
    {
        return null;
    }
}
