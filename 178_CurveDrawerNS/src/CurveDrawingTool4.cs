/*
 * Lets the user draw a three-point arc in a Revit view. The start point comes from an existing
 * curve end, or else from a pick, and then a second and a third point are picked with a live
 * preview that follows the mouse. AllowSelection drives the sequence. Each later pick runs inside
 * a transaction group that temporarily marks the earlier points and is rolled back afterwards,
 * with the view state saved before the rollback and restored after it. While a pick is running, a
 * preview shape, the mouse hook, the localized strings and the toggle state are wired up, and they
 * are torn down in finally. If the pick throws, as PickPoint does when the user cancels, the point
 * is rebuilt from the preview's typed length or radius.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Entities.SelectionProviderNS;
using CurveDrawerNS.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using Point = System.Drawing.Point;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Only curve and curveEndpoint change after construction. They hold the result that GetCurves and
/// GetEndpoint report.
/// </summary>
internal sealed class CurveDrawingTool4 : IElementSelectionFilter
{
    /// <summary>
    /// The document and the selection come from the application (none without one: the arc builder is
    /// also used on its own), the services from the drawer's container.
    /// </summary>
    public CurveDrawingTool4(UIApplication uiApplication)
    {
        // With a null application or no active document, selection, doc and uiapp stay null.
        // BuildArcFromPoints reads no fields and still works, but AllowSelection needs them.
        this.selection = uiApplication?.ActiveUIDocument?.Selection;
        this.curveTypeSelector = ServiceLocator.Get<ICurveTypeSelector>();
        this.doc = uiApplication?.ActiveUIDocument?.Document;
        this.uiapp = uiApplication;
        this.viewProjector = ServiceLocator.Get<IViewProjector>();
        this.drawerFactory = ServiceLocator.Get<CurveDrawerFactory>();
        this.pluginHost = ServiceLocator.Get<IPluginHost>();
        this.directShapeManager = ServiceLocator.Get<IDirectShapeManager>();
        this.pointConverter = ServiceLocator.Get<IPointConverter>();
        this.localizedStrings = ServiceLocator.Get<ILocalizedStrings>();
        this.mouseHook = ServiceLocator.Get<MouseHookService>();
        this.changeNotifier = ServiceLocator.Get<ChangeNotifier>();
        this.pointWriter = ServiceLocator.Get<DocumentPointWriter>();
        this.viewNavigator = ServiceLocator.Get<IViewNavigator>();
        this.toggleState = ServiceLocator.Get<IToggleState>();
    }

    /// <summary>
    /// One millimetre expressed in Revit's internal feet. It is the smallest gap allowed between
    /// picked points.
    /// </summary>
    private const double OneMillimeter = 0.0032808398950131233;

    /// <summary>
    /// Null until AllowSelection reaches arc creation. GetCurves wraps it even while it is null.
    /// </summary>
    private Curve curve;
    private readonly Autodesk.Revit.UI.Selection.Selection selection;
    private readonly ICurveTypeSelector curveTypeSelector;
    private readonly Document doc;
    private readonly UIApplication uiapp;
    /// <summary>
    /// Starts as the endpoint handed to AllowSelection. It is replaced by an endpoint of the
    /// finished arc, or emptied when a pick fails in three-point-arc drawing mode.
    /// </summary>
    private CurveEndpoint curveEndpoint;
    private readonly IViewProjector viewProjector;
    private readonly CurveDrawerFactory drawerFactory;
    private readonly IPluginHost pluginHost;
    private readonly IDirectShapeManager directShapeManager;
    private readonly IPointConverter pointConverter;
    private readonly ILocalizedStrings localizedStrings;
    private readonly MouseHookService mouseHook;
    private readonly ChangeNotifier changeNotifier;
    private readonly DocumentPointWriter pointWriter;
    private readonly IViewNavigator viewNavigator;
    private readonly IToggleState toggleState;

    /// <summary>
    /// Returns true only when all three points are obtained and an arc is built. Every early exit
    /// returns false and leaves curve as it was.
    /// </summary>
    public bool AllowSelection(CurveEndpoint endpoint)
    {
        curveEndpoint = endpoint;
        // An existing endpoint of the selected curve serves as the start. Only without one is the
        // user asked to pick.
        var stp = endpoint.GetEndPoint() ?? GetFirstPoint();
        if (stp is null)
            return false;
        // Each point goes through Project2 before use, so the distance checks and the arc work on
        // projected points.
        var stpUI = viewProjector.Project2(stp);
        var sup = GetSecondPointFromUIPointSelection(stpUI);
        if (sup is null)
            return false;
        var supUI = viewProjector.Project2(sup);
        // Points that nearly coincide cannot define an arc. A second point 0.002 ft (about 0.6 mm)
        // from the first fails here.
        if (!AreDistant(stpUI, supUI))
            return false;

        var tup = GetThirdPointFromUIPointSelection(stpUI, supUI);
        if (tup is null)
            return false;
        var tupUI = viewProjector.Project2(tup);
        // Only the first curve the factory makes is kept. The modify-offset argument is passed as
        // null here.
        curve = new EnvironmentCurveFactory(new List<XYZ> { stpUI, supUI, tupUI }, EnvCurveType.ArcByThreePoints, viewProjector.Project8(), pluginHost.GetOffsetValue(), default(double?)).CreateCurves().FirstOrDefault();
        if (curve is null)
            return false;
        // A missing offset counts as zero. The correction only runs when the offset exceeds 1e-5
        // in magnitude.
        double offset = pluginHost.GetOffsetValue().GetValueOrDefault();
        if (Math.Abs(offset) > 1e-05)
            curve = CorrectArcInPossibleOffsetCase(curve, endpoint.GetCurve() as Arc, endpoint.GetElement());
        // The endpoint is rebuilt from the final curve, so GetEndpoint reports the new arc rather
        // than the input.
        curveEndpoint = new CurveEndpoint(curve);
        return true;
    }

    #region offset case
    /// <summary>
    /// Trims the existing arc and the new one against each other. The shifted existing arc is
    /// written back to its element, and the adjusted new arc is returned. Without a prior arc, an
    /// element, or a shifted result, the original curve comes back unchanged.
    /// </summary>
    private Curve CorrectArcInPossibleOffsetCase(Curve original, Arc prewiseArc, Element revitSelectionElement)
    {
        if (prewiseArc is null || revitSelectionElement is null)
            return original;
        var prewisedArcs = CurveTrimmer.IntersectArcs(prewiseArc, original as Arc);
        var shiftedOriginal = prewisedArcs.Item1;
        var arc = prewisedArcs.Item2;
        if (shiftedOriginal is null)
            return original;
        // Unlike the preview marks, this transaction is committed, so the edit to the existing
        // element stays in the document.
        using (Transaction t = new Transaction(doc))
        {
            t.Start(StringCache.Get(1629212069));
            var csChangedArgs = new List<CurvesChangedArgs> { new CurvesChangedArgs(directShapeManager.FindElement(new Reference(revitSelectionElement)), directShapeManager.FindCurve(new Reference(revitSelectionElement)), shiftedOriginal) };
            directShapeManager.UpdateShape(revitSelectionElement as DirectShape, shiftedOriginal);
            changeNotifier.RaiseCurvesChanged(csChangedArgs);
            t.Commit();
        }
        return arc;
    }

    /// <summary>
    /// The marks are committed inside the group so they are visible during the pick. Rolling back
    /// the group then erases them. The view is saved before the rollback and restored after it, so
    /// the rollback does not undo the user's navigation.
    /// </summary>
    private XYZ GetSecondPointFromUIPointSelection(XYZ stp)
    {
        using (TransactionGroup tg = new TransactionGroup(doc, StringCache.Get(1629213604)))
        {
            tg.Start();
            MarkFirstPoint(stp);
            var sup = Get_SecondPoint(stp);
            viewNavigator.Save(uiapp.ActiveUIDocument);
            tg.RollBack();
            viewNavigator.Restore();
            return sup;
        }
    }

    /// <summary>
    /// The inner transaction must commit, because an uncommitted transaction cannot stay open
    /// across the interactive pick. The outer group's rollback is what removes these marks.
    /// </summary>
    private void MarkFirstPoint(XYZ stp)
    {
        using (Transaction t = new Transaction(doc, StringCache.Get(1629213604)))
        {
            t.Start();
            pointWriter.AddCurvesAt(uiapp.ActiveUIDocument, stp);
            t.Commit();
        }
    }

    /// <summary>
    /// Same pattern as the second point, but with both earlier points and the line between them
    /// marked.
    /// </summary>
    private XYZ GetThirdPointFromUIPointSelection(XYZ stp, XYZ sup)
    {
        using (TransactionGroup tg = new TransactionGroup(doc, StringCache.Get(1629213604)))
        {
            tg.Start();
            MarkFirstAndSecondPoints(stp, sup);
            var tup = Get_ThirdPoint(stp, sup);
            viewNavigator.Save(uiapp.ActiveUIDocument);
            tg.RollBack();
            viewNavigator.Restore();
            return tup;
        }
    }

    private void MarkFirstAndSecondPoints(XYZ stp, XYZ sup)
    {
        using (Transaction t = new Transaction(doc, StringCache.Get(1629213604)))
        {
            t.Start();
            pointWriter.AddCurvesAt(uiapp.ActiveUIDocument, stp);
            pointWriter.AddCurvesBetween(uiapp.ActiveUIDocument, stp, sup);
            t.Commit();
        }
    }
    #endregion

    #region options
    /// <summary>
    /// Opens a circle-shaped preview and feeds it from mouse moves until a real point is picked. If
    /// the pick throws, it derives the third point from the radius typed into the preview instead.
    /// </summary>
    private XYZ Get_ThirdPoint(XYZ stp, XYZ sup)
    {
        var viewDrawer = drawerFactory.Create(uiapp, EnvCurveType.Circle);
        var ucsTransform = viewProjector.Project8();
        // The handler is kept in a local so the same delegate instance can be unsubscribed in
        // finally.
        Action<Point> mouseAction1 = point => performRulesSelect(point, viewDrawer, stp, sup, ucsTransform);
        try
        {
            viewDrawer.Activate();
            viewDrawer.ApplyToUi();
            viewDrawer.AddModelChanged(mouseHook.Deactivate);
            viewDrawer.AddModelAdded(mouseHook.Update);
            mouseHook.Activate();
            mouseHook.PointChanged += mouseAction1;
            viewDrawer.AddModelChanged(localizedStrings.Clear);
            viewDrawer.AddModelAdded(new System.Action<bool>(localizedStrings.Load));
            localizedStrings.Reset();
            toggleState.SetEnabled(uiapp, false);
            viewDrawer.AddModelChanged(toggleState.Refresh);
            viewDrawer.AddModelAdded(new System.Action<bool>(toggleState.SetEnabled));
            // Unlike the second-point pick, the hook is pushed an update here before picking
            // starts.
            mouseHook.Update(5);
            return PickThirdPoint(viewDrawer, stp, sup, ucsTransform);
        }
        catch
        {
            // Cancelling while drawing three-point arcs drops the stored endpoint, so a later arc
            // does not continue from it.
            bool flagX1 = curveTypeSelector.GetModifyMode().Equals(ModifyMode.DrawCurve) && curveTypeSelector.CurveType.Equals(EnvCurveType.ArcByThreePoints);
            if (flagX1)
                curveEndpoint = CurveEndpoint.CreateEmpty();
            // Item1 of the view state holds the typed radius. Without one there is nothing to
            // build, and null is returned.
            double? num = viewDrawer.GetViewState().Item1;
            if (num is null)
                return null;

            var arcs = viewDrawer.GetCurves().FirstOrDefault() as Arc;
            if (arcs is null)
                return null;
            // Removes the drawing offset, so the end points used below are those of the arc before
            // offsetting.
            var priorArc = GetPriorOffsetArcCreator(arcs, pluginHost.GetOffsetValue());
            if (priorArc is null)
                return null;

            var stp_1 = priorArc.GetEndPoint(0);
            var sup_1 = priorArc.GetEndPoint(1);
            // The preview arc's mid-parameter point is the hint for choosing between the two
            // possible arcs of the given radius.
            var invFact = (arcs.GetEndParameter(0) + arcs.GetEndParameter(1)) * 0.5;
            var ptOnArc = arcs.Evaluate(invFact, false);

            return BuildArcFromPoints(stp_1, sup_1, Math.Abs(num.Value), arcs.Normal, ptOnArc);
        }
        finally
        {
            // The teardown runs whether the pick succeeded, was rebuilt or failed. It refreshes
            // all open views so the preview disappears.
            toggleState.SetEnabled();
            viewDrawer.RemoveModelChanged(toggleState.Refresh);
            viewDrawer.RemoveModelAdded(new System.Action<bool>(toggleState.SetEnabled));
            localizedStrings.Clear();
            mouseHook.PointChanged -= mouseAction1;
            mouseHook.Deactivate();
            viewDrawer.RefreshView();
            viewDrawer.Deactivate();
            uiapp.ActiveUIDocument.UpdateAllOpenViews();
        }
    }

    /// <summary>
    /// Apply(None) resets the status before each pick. A pick taken while the status reads Preview
    /// only updates the preview and the loop asks again. Any other pick is returned. Exceptions
    /// from PickPoint reach the caller's catch.
    /// </summary>
    private XYZ PickThirdPoint(CurveShape viewDrawer, XYZ stp, XYZ sup, Transform ucsTransform)
    {
        while (true)
        {
            curveTypeSelector.Apply(PickStatus.None);
            var xyz = selection.PickPoint();
            if (!curveTypeSelector.GetPickStatus().Equals(PickStatus.Preview))
                return xyz;
            performOnSecondOption(xyz, viewDrawer, stp, sup, ucsTransform);
        }
    }

    /// <summary>
    /// Mouse-move handler. If Configure returns true, the move is consumed. Otherwise the screen
    /// point becomes a model point, an unbound line is drawn through it along the view direction,
    /// and Project5 chooses the point on that line that drives the preview.
    /// </summary>
    private void performRulesSelect(Point point, CurveShape viewDrawerInner, XYZ stp, XYZ sup, Transform x_100)
    {
        bool flag = pluginHost.Configure(point);
        if (flag)
            return;
        var line_1 = pointConverter.ConvertPoint(point);
        if (line_1 is null)
            return;
        var line = Line.CreateUnbound(line_1, uiapp.ActiveUIDocument.ActiveGraphicalView.ViewDirection);
        var line_2 = viewProjector.Project5(line);
        if (line_2 is null)
            return;
        performOnSecondOption(line_2, viewDrawerInner, stp, sup, x_100);
    }

    private void performOnSecondOption(XYZ ptInFront, CurveShape viewDrawer, XYZ stp, XYZ sup, Transform ucsTransform)
    {
        // Skips the preview while the cursor lies within a millimetre of the start, where no arc
        // can form.
        if (!(stp is null) && ptInFront.DistanceTo(stp) < OneMillimeter)
            return;
        double? curveOffset = pluginHost.GetOffsetValue();
        // Null points are dropped before the factory sees them. Both the drawing offset and the
        // modify offset shape the preview.
        var scaledScreenLines = new EnvironmentCurveFactory(new List<XYZ> { stp, sup, ptInFront }.Where(xyz => xyz != null).ToList(), EnvCurveType.ArcByThreePoints, ucsTransform, curveOffset, pluginHost.GetModifyOffsetValue()).CreateCurves()
            .Where(curve => curve != null).ToList();
        viewDrawer.Regenerate(scaledScreenLines.Where(curve => curve != null).ToList(), curveOffset);
        changeNotifier.RaiseCurvesChanged(scaledScreenLines);
    }

    /// <summary>
    /// The two full circles of the given radius around stp and sup meet at the possible arc
    /// centres. Points more than twice the radius apart give no intersection, and null is returned.
    /// Example: stp (0,0,0), sup (2,0,0) and radius 2 give centres (1,±1.732,0). Each centre yields
    /// an arc from stp to sup, and the one nearest ptOnArc wins. Any exception, such as from a zero
    /// radius, also yields null.
    /// </summary>
    public XYZ BuildArcFromPoints(XYZ stp, XYZ sup, double attachRadiusNotOffsetting, XYZ planeNormal, XYZ ptOnArc)
    {
        try
        {
            // Only XVec and YVec of this plane are used, to orient the circles. Each circle is
            // centred on its own point.
            Plane plane = Plane.CreateByNormalAndOrigin(planeNormal, XYZ.Zero);
            Arc arc = Arc.Create(stp, attachRadiusNotOffsetting, 0.0, Math.PI * 2.0, plane.XVec, plane.YVec);
            Arc arc_2 = Arc.Create(sup, attachRadiusNotOffsetting, 0.0, Math.PI * 2.0, plane.XVec, plane.YVec);
            var arcIntersections = CurveIntersector.GetIntersections(arc, arc_2);
            if (!arcIntersections.Any())
                return null;
            var arcs = new List<Arc>();
            foreach (var intersection in arcIntersections)
            {
                var arc3 = Arc.Create(intersection, Math.Abs(attachRadiusNotOffsetting), 0.0, Math.PI * 2.0, plane.XVec, plane.YVec);
                // Reversing makes the parameter run counterclockwise about planeNormal, so every
                // candidate sweeps from stp to sup in the same sense.
                if (!arc3.Normal.IsAlmostEqualTo(planeNormal))
                {
                    arc3 = arc3.CreateReversed() as Arc;
                }
                double parameter = arc3.Project(stp).Parameter;
                double num = arc3.Project(sup).Parameter;
                // Adding 2π keeps the middle on the forward sweep. Example: stp at 5.5 and sup at
                // 0.5 become 5.5 and 6.78, so the middle is 6.14 and not 3.0.
                if (num < parameter)
                {
                    num += Math.PI * 2.0;
                }
                // The mid-parameter point is the third point, and it fixes which side of the chord
                // the arc takes.
                arcs.Add(Arc.Create(stp, sup, arc3.Evaluate((parameter + num) * 0.5, false)));
            }
            // Dominance keeps the closer arc. On a tie the later candidate wins, so the fold ends
            // on the last equally close arc.
            var ret = arcs.Aggregate((x, y) => Dominance(x, y, ptOnArc));
            var invFact = (ret.GetEndParameter(0) + ret.GetEndParameter(1)) * 0.5;
            return ret.Evaluate(invFact, false);
        }
        catch
        {
            return null;
        }
    }

    private static Arc Dominance(Arc arc1, Arc arc2, XYZ ptOnArc)
    {
        var arc1ClosestPoint = arc1.Project(ptOnArc).XYZPoint;
        double dist2 = ptOnArc.DistanceTo(arc1ClosestPoint);
        var arc2ClosestPoint = arc2.Project(ptOnArc).XYZPoint;
        double dis2 = ptOnArc.DistanceTo(arc2ClosestPoint);
        if (dist2 < dis2)
            return arc1;
        return arc2;
    }

    /// <summary>
    /// A missing offset, or one below 0.001, returns the arc unchanged. Otherwise the arc is offset
    /// by the negated value along the normal, flipped by sign. For example, 0.5 gives
    /// CreateOffset(-0.5, Normal) and -0.5 gives CreateOffset(0.5, -Normal). A failure of
    /// CreateOffset returns null.
    /// </summary>
    private Arc GetPriorOffsetArcCreator(Arc x, double? radScaleApiEq)
    {
        if (radScaleApiEq is null)
            return x;
        if (Math.Abs(radScaleApiEq.Value) < 0.001)
            return x;
        var ray = radScaleApiEq.Value > 0.0 ? x.Normal : x.Normal.Negate();
        try
        {
            return x.CreateOffset(-radScaleApiEq.Value, ray) as Arc;
        }
        catch (Exception)
        {
            return null;
        }
    }

    #endregion

    #region second and first option
    /// <summary>
    /// Same wiring as the third point, but with a line preview. When the pick throws, the point is
    /// rebuilt from the start along the preview line. Example: start (0,0,0), direction (1,0,0) and
    /// length 3 give (3,0,0).
    /// </summary>
    private XYZ Get_SecondPoint(XYZ stp_3)
    {
        var viewDrawer = drawerFactory.Create(uiapp, EnvCurveType.Line);
        var ucsTransform = viewProjector.Project8();
        Action<Point> mouseAction1 = point => Get_SecondPointMouseAction(point, viewDrawer, stp_3, ucsTransform);
        try
        {
            viewDrawer.Activate();
            viewDrawer.ApplyToUi();
            viewDrawer.AddModelChanged(mouseHook.Deactivate);
            viewDrawer.AddModelAdded(mouseHook.Update);
            mouseHook.Activate();
            mouseHook.PointChanged += mouseAction1;
            viewDrawer.AddModelChanged(localizedStrings.Clear);
            viewDrawer.AddModelAdded(new System.Action<bool>(localizedStrings.Load));
            localizedStrings.Reset();
            toggleState.SetEnabled(uiapp, false);
            viewDrawer.AddModelChanged(toggleState.Refresh);
            viewDrawer.AddModelAdded(new System.Action<bool>(toggleState.SetEnabled));
            return PickSecondPoint(viewDrawer, stp_3, ucsTransform);
        }
        catch
        {
            bool flag2 = curveTypeSelector.GetModifyMode().Equals(ModifyMode.DrawCurve) && curveTypeSelector.CurveType.Equals(EnvCurveType.ArcByThreePoints);
            if (flag2)
                curveEndpoint = CurveEndpoint.CreateEmpty();
            double? length = GetPreviewLength(viewDrawer);
            if (length is null)
                return null;
            var direction = GetVectorDirection(viewDrawer);
            if (direction is null)
                return null;
            return stp_3 + direction * length.Value;
        }
        finally
        {
            toggleState.SetEnabled();
            viewDrawer.RemoveModelChanged(toggleState.Refresh);
            viewDrawer.RemoveModelAdded(new System.Action<bool>(toggleState.SetEnabled));
            localizedStrings.Clear();
            mouseHook.PointChanged -= mouseAction1;
            mouseHook.Deactivate();
            viewDrawer.RefreshView();
            viewDrawer.Deactivate();
            uiapp.ActiveUIDocument.UpdateAllOpenViews();
        }
    }

    /// <summary>
    /// Same loop as PickThirdPoint: only a pick made outside Preview status is returned.
    /// </summary>
    private XYZ PickSecondPoint(CurveShape viewDrawer, XYZ stp, Transform ucsTransform)
    {
        while (true)
        {
            curveTypeSelector.Apply(PickStatus.None);
            var xyz = selection.PickPoint();
            if (!curveTypeSelector.GetPickStatus().Equals(PickStatus.Preview))
                return xyz;
            Get_SecondPointMouseAction(xyz, viewDrawer, stp, ucsTransform);
        }
    }

    /// <summary>
    /// Screen-point handler. It converts the cursor as performRulesSelect does, then hands the
    /// model point to the overload below.
    /// </summary>
    private void Get_SecondPointMouseAction(Point point, CurveShape viewDrawer, XYZ stp, Transform ucsTransform)
    {
        bool flag_2 = pluginHost.Configure(point);
        if (flag_2)
            return;
        var line_1 = pointConverter.ConvertPoint(point);
        if (line_1 is null)
            return;
        var line = Line.CreateUnbound(line_1, uiapp.ActiveUIDocument.ActiveGraphicalView.ViewDirection);
        var line_2 = viewProjector.Project5(line);
        if (line_2 is null)
            return;
        Get_SecondPointMouseAction(line_2, viewDrawer, stp, ucsTransform);
    }

    private void Get_SecondPointMouseAction(XYZ sup, CurveShape viewDrawer, XYZ stp, Transform ucsTransform)
    {
        // The preview is a line from stp to the cursor. It is skipped within a millimetre of the
        // start.
        if (!(stp is null) && sup.DistanceTo(stp) < OneMillimeter)
            return;
        double? curveOffset = pluginHost.GetOffsetValue();
        var curves = new EnvironmentCurveFactory(new List<XYZ> { stp, sup }.Where(xyz => xyz != null).ToList(), EnvCurveType.Line, ucsTransform, curveOffset, pluginHost.GetModifyOffsetValue()).CreateCurves()
            .Where(curve => curve != null).ToList();
        viewDrawer.Regenerate(curves, curveOffset);
        changeNotifier.RaiseCurvesChanged(curves);
    }

    /// <summary>
    /// A plain pick with the localized strings shown. A failure in three-point-arc drawing mode
    /// switches the selector back to curve selection and returns null. The strings are cleared
    /// either way.
    /// </summary>
    private XYZ GetFirstPoint()
    {
        try
        {
            localizedStrings.Reset();
            return selection.PickPoint();
        }
        catch
        {
            bool flag = curveTypeSelector.GetModifyMode().Equals(ModifyMode.DrawCurve) && curveTypeSelector.CurveType.Equals(EnvCurveType.ArcByThreePoints);
            if (flag)
                curveTypeSelector.Apply(ModifyMode.CurveSelection);
            return null;
        }
        finally
        {
            localizedStrings.Clear();
        }
    }
    #endregion

    #region  misc util methods

    private double? GetPreviewLength(CurveShape viewDrawer) => viewDrawer.GetViewState().Item1;

    /// <summary>
    /// Uses the first line among the preview curves. Its unit direction is scaled by the typed
    /// length in Get_SecondPoint.
    /// </summary>
    private XYZ GetVectorDirection(CurveShape viewDrawer)
    {
        var line = viewDrawer.GetCurves().FirstOrDefault(curve => curve is Line) as Line;
        if (line is null)
            return null;
        return line.Direction.Normalize();
    }

    /// <summary>
    /// The comparison is strict, so points exactly one millimetre apart also fail.
    /// </summary>
    private bool AreDistant(XYZ stp, XYZ sup) => stp.DistanceTo(sup) > OneMillimeter;
    #endregion

    #region properties
    /// <summary>
    /// Always a one-element list, which holds null before a successful AllowSelection.
    /// </summary>
    public IList<Curve> GetCurves()
    {
        return new List<Curve> { curve };
    }

    public CurveEndpoint GetEndpoint()
    {
        return curveEndpoint;
    }

    /// <summary>
    /// The capabilities are fixed to three-point arcs whatever the selector's current type.
    /// </summary>
    public CurveTypeCapabilities GetCapabilities()
    {
        return new CurveTypeCapabilities(EnvCurveType.ArcByThreePoints);
    }

    /// <summary>
    /// This tool has no curve settings, so null is returned.
    /// </summary>
    public CurveSettings GetCurveSettings()
    {
        return null;
    }
    #endregion
}
