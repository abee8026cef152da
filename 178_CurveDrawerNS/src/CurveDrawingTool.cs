/*
 * Lets the user draw one straight segment at a time. It starts from the end of the previous curve
 * or a picked point, and asks for a second point while a temporary marker shows the first. Both
 * points are projected with the view projector. The line is then offset, trimmed against the
 * previous line, and optionally filleted into it. The result is kept in lineWS and offsetCurve,
 * which GetCurves reads. curveEndpoint is replaced by the new line's endpoint, so the next
 * AllowSelection call continues from it. Every document change happens in short transactions, and
 * the marker sits inside a transaction group that is rolled back.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.Common.ViewNavigatorNS;
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Entities.SelectionProviderNS;
using CurveDrawerNS.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using Point = System.Drawing.Point;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed partial class CurveDrawingTool : IElementSelectionFilter
{
    /// <summary>
    /// Takes the document and the selection from the application and the services from the
    /// drawer's container.
    /// </summary>
    public CurveDrawingTool(UIApplication uiApplication)
    {
        this.selection = uiApplication.ActiveUIDocument.Selection;
        this.doc = uiApplication.ActiveUIDocument.Document;
        this.uiApp = uiApplication;
        // All services are fetched from ServiceLocator once here, so each must already be
        // registered when the tool is constructed.
        this.curveTypeSelector = ServiceLocator.Get<ICurveTypeSelector>();
        this.viewProjector = ServiceLocator.Get<IViewProjector>();
        this.pluginHost = ServiceLocator.Get<IPluginHost>();
        this.directShapeManager = ServiceLocator.Get<IDirectShapeManager>();
        this.pointConverter = ServiceLocator.Get<IPointConverter>();
        this.localizedStrings = ServiceLocator.Get<ILocalizedStrings>();
        this.mouseHookService = ServiceLocator.Get<MouseHookService>();
        this.changeNotifier = ServiceLocator.Get<ChangeNotifier>();
        this.pointWriter = ServiceLocator.Get<DocumentPointWriter>();
        this.viewNavigator = ServiceLocator.Get<IViewNavigator>();
        this.toggleState = ServiceLocator.Get<IToggleState>();
    }

    /// <summary>
    /// One millimetre in feet, Revit's internal length unit. It is the threshold for treating two
    /// points as the same and for rejecting too-short lines.
    /// </summary>
    private const double Tolerance1mm = 0.0032808398950131233;
    /// <summary>
    /// Offsets whose absolute value is at or below this count as no offset, so the previous line is
    /// not trimmed.
    /// </summary>
    private const double OffsetTolerance = 1e-05;

    /// <summary>
    /// The line from the last successful AllowSelection after offset, trim and fillet. It is null
    /// until then.
    /// </summary>
    private Line lineWS;
    private readonly Selection selection;
    private readonly Document doc;
    private readonly UIApplication uiApp;
    private readonly ICurveTypeSelector curveTypeSelector;
    /// <summary>
    /// Holds the endpoint passed into AllowSelection, and after success an endpoint built from the
    /// new line.
    /// </summary>
    private CurveEndpoint curveEndpoint;
    private readonly IViewProjector viewProjector;
    private readonly IPluginHost pluginHost;
    /// <summary>
    /// Fillet curve returned by MakeFillet. It is null when the fillet could not be computed.
    /// </summary>
    private Curve offsetCurve;
    private readonly IDirectShapeManager directShapeManager;
    private readonly IPointConverter pointConverter;
    private readonly ILocalizedStrings localizedStrings;
    private readonly MouseHookService mouseHookService;
    private readonly ChangeNotifier changeNotifier;
    private readonly DocumentPointWriter pointWriter;
    private readonly IViewNavigator viewNavigator;
    private readonly IToggleState toggleState;

    /// <summary>
    /// Returns false at the first failing step: no start point, cancelled second pick, points
    /// within 1 mm, failed offset, or a trim that leaves nothing. With offset 0 and no radius,
    /// lineWS is simply the line between the two projected points.
    /// </summary>
    public bool AllowSelection(CurveEndpoint endpoint)
    {
        this.curveEndpoint = endpoint;
        // An endpoint without a point of its own falls back to an interactive pick.
        XYZ ptEvaluatedToDraw = endpoint.GetEndPoint() ?? PickPoint();
        if (ptEvaluatedToDraw == null)
            return false;
        // Both points pass through Project2 before the line is built, so the distance check and
        // the line use the same projected coordinates.
        XYZ pt1 = viewProjector.Project2(ptEvaluatedToDraw);
        XYZ pt2 = MoveUntilPassedTolerance(pt1);
        if (pt2 == null)
            return false;
        pt2 = viewProjector.Project2(pt2);
        // Line.CreateBound fails for near-coincident points, so these are rejected first.
        if (!CheckDistance(pt1, pt2))
            return false;
        Line curve = GetLine(pt1, pt2);
        // A missing offset value is treated as 0.
        double offset = pluginHost.GetOffsetValue().GetValueOrDefault();
        // The offset direction comes from the BasisZ of Project8's transform. OffsetLine turns a
        // failed offset into null.
        Line curve_Offseted = OffsetLine(curve, offset, viewProjector.Project8().BasisZ);
        if (curve_Offseted == null)
            return false;
        lineWS = curve_Offseted;
        if (Math.Abs(offset) > OffsetTolerance)
            lineWS = TrimToPrevious(lineWS, endpoint.GetCurve() as Line, endpoint.GetElement());
        if (lineWS == null)
            return false;
        // A fillet is made only when the host supplies a radius. MakeFillet may shorten lineWS.
        double? filletRadius = pluginHost.GetRadiusValue();
        if (filletRadius.HasValue)
            offsetCurve = MakeFillet(endpoint, filletRadius.Value);
        // Built after the fillet so the next segment chains from the trimmed line.
        curveEndpoint = new CurveEndpoint(lineWS);
        return true;
    }

    /// <summary>
    /// Opens a group, commits the marker in an inner transaction so it is visible during the pick,
    /// then rolls the group back to erase it. Returns null when the pick is cancelled.
    /// </summary>
    private XYZ MoveUntilPassedTolerance(XYZ pt)
    {
        using (TransactionGroup tr = new TransactionGroup(doc, "#MoveUntilPassedTolerance"))
        {
            tr.Start();
            MakeHightLightedPoint(pt);
            XYZ pt2 = PickAlignedPoint(pt);
            // The view is saved before the rollback and restored after it, so undoing the marker
            // leaves the user's view as it was.
            viewNavigator.Save(uiApp.ActiveUIDocument);
            tr.RollBack();
            viewNavigator.Restore();
            return pt2;
        }
    }

    /// <summary>
    /// Must run inside the group opened by MoveUntilPassedTolerance. The commit makes the marker
    /// show, and the group rollback removes it again.
    /// </summary>
    private void MakeHightLightedPoint(XYZ ptProposed)
    {
        using (Transaction transaction = new Transaction(doc, "#MakeHightlightedPoint"))
        {
            transaction.Start();
            pointWriter.AddCurvesAt(uiApp.ActiveUIDocument, ptProposed);
            transaction.Commit();
        }
    }

    /// <summary>
    /// Needs a previous Line with an element. Otherwise, or when the calculator returns no trimmed
    /// previous line, it returns null and leaves lineWS unchanged. On success, lineWS becomes the
    /// trimmed current line, and the previous DirectShape is rewritten with its trimmed line.
    /// </summary>
    private Curve MakeFillet(CurveEndpoint endpoint, double radius)
    {
        Line previousLine = endpoint.GetCurve() as Line;
        if (previousLine == null)
            return null;
        if (endpoint.GetElement() == null)
            return null;
        (Line previousTrimmed, Line currentTrimmed, Curve fillet) = LineFilletCalculator.ComputeFillet(previousLine, lineWS, radius);
        if (previousTrimmed == null)
            return null;
        lineWS = currentTrimmed;
        using (Transaction transaction = new Transaction(doc))
        {
            transaction.Start("#DisplaySymbols");
            // The change record is built before UpdateShape runs. It pairs what FindElement and
            // FindCurve return at that moment with the trimmed previous line.
            List<CurvesChangedArgs> changes = new List<CurvesChangedArgs>
            {
                new CurvesChangedArgs(directShapeManager.FindElement(new Reference(endpoint.GetElement())),
                    directShapeManager.FindCurve(new Reference(endpoint.GetElement())), previousTrimmed)
            };
            directShapeManager.UpdateShape(endpoint.GetElement() as DirectShape, previousTrimmed);
            changeNotifier.RaiseCurvesChanged(changes);
            transaction.Commit();
        }
        return fillet;
    }

    /// <summary>
    /// Moves the new line's start to where the unbounded lines cross. If that point is more than 1
    /// mm from the previous line's start, the previous line is cut back to it. Example: previous
    /// (0,0)-(10,0) and new (8,2)-(8,6) give new (8,0)-(8,6) and previous (0,0)-(8,0). It returns
    /// the line unchanged when there is no previous line or element, or no crossing.
    /// </summary>
    private Line TrimToPrevious(Line curve_Original, Line previousLine, Element previousElement)
    {
        if (previousLine == null || previousElement == null)
            return curve_Original;
        Line line_Unbound = Line.CreateUnbound(curve_Original.Origin, curve_Original.Direction);
        Line previous_Unbound = Line.CreateUnbound(previousLine.Origin, previousLine.Direction);
        // Only the first intersection is used. Parallel lines give none.
        XYZ inter = CurveIntersector.GetIntersections(line_Unbound, previous_Unbound).FirstOrDefault();
        if (inter == null)
            return curve_Original;
        // A crossing at the new line's end would leave a zero-length segment, so the caller gets
        // null.
        if (curve_Original.GetEndPoint(1).DistanceTo(inter) < Tolerance1mm)
            return null;
        Line curve_Croped = Line.CreateBound(inter, curve_Original.GetEndPoint(1));
        bool isEnd = previousLine.GetEndPoint(0).DistanceTo(inter) < Tolerance1mm;
        if (isEnd)
            return curve_Croped;
        Line previous_Croped = Line.CreateBound(previousLine.GetEndPoint(0), inter);
        using (Transaction transaction = new Transaction(doc))
        {
            transaction.Start("#DisplaySymbols");
            directShapeManager.UpdateShape(previousElement as DirectShape, previous_Croped);
            transaction.Commit();
        }
        return curve_Croped;
    }

    /// <summary>
    /// Exceptions from CreateOffset are swallowed and reported as null. The cast also yields null
    /// if the result is not a Line.
    /// </summary>
    private Line OffsetLine(Line line, double offset, XYZ normal)
    {
        try
        {
            return line.CreateOffset(offset, normal) as Line;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// True only when the points are strictly more than 1 mm apart.
    /// </summary>
    private bool CheckDistance(XYZ pt1, XYZ pt2)
    {
        bool b = pt1.DistanceTo(pt2) > Tolerance1mm;
        return b;
    }

    #region Read lines
    private Line GetLine(XYZ pt1, XYZ pt2)
    {
        Line line = Line.CreateBound(pt1, pt2);
        return line;
    }
    #endregion

    #region View royale

    /// <summary>
    /// Picks repeatedly while the selector reports Preview, redrawing the preview after each pick.
    /// Any other status returns the last picked point. Exceptions from PickPoint are not caught
    /// here.
    /// </summary>
    private XYZ GetPoint(CurveShape curveShape, XYZ ptInitial, Transform transform_PickPoint)
    {
        XYZ ptProposed;
        while (true)
        {
            // The status is reset before every pick, so a stale Preview cannot keep the loop
            // going.
            curveTypeSelector.Apply(PickStatus.ManualClickOnPoint);
            ptProposed = selection.PickPoint();
            PickStatus pt = curveTypeSelector.GetPickStatus();
            bool b = !pt.Equals(PickStatus.Preview);
            if (b) return ptProposed;
            UpdatePreview(ptProposed, curveShape, ptInitial, transform_PickPoint);
        }
    }

    /// <summary>
    /// Returns the open UIView showing the active graphical view, or null if none matches.
    /// </summary>
    private UIView GetUIView()
    {
        ElementId viewId = uiApp.ActiveUIDocument.ActiveGraphicalView.Id;
        UIView uiview = (from v in uiApp.ActiveUIDocument.GetOpenUIViews()
                         where v.ViewId == viewId
                         select v).FirstOrDefault();
        return uiview;
    }

    /// <summary>
    /// Mouse-driven variant. Nothing is drawn when the screen point cannot be mapped onto the
    /// plane.
    /// </summary>
    private void GetPoint(Point pointMouseUser, CurveShape curveShape, XYZ ptInitial, Transform transform_PickPoint, UIView uiview)
    {
        XYZ ptScreenToCurve = GetXYZOnPlane(pointMouseUser, uiview);
        if (ptScreenToCurve == null) return;
        UpdatePreview(ptScreenToCurve, curveShape, ptInitial, transform_PickPoint);
    }

    /// <summary>
    /// Skips points within 1 mm of the start to avoid a degenerate line. With no start point, the
    /// factory gets a single point.
    /// </summary>
    private void UpdatePreview(XYZ ptProposed, CurveShape curveShape, XYZ ptInitial, Transform transform_PickPoint)
    {
        if (ptInitial != null && ptProposed.DistanceTo(ptInitial) < Tolerance1mm) return;
        double? offset = pluginHost.GetOffsetValue();
        List<XYZ> points = new List<XYZ> { ptInitial, ptProposed }.Where(p => p != null).ToList();
        IList<Curve> curves = new EnvironmentCurveFactory(points, EnvCurveType.Line, transform_PickPoint, offset, pluginHost.GetRadiusValue()).CreateCurves();
        // Null curves from the factory are dropped before the shape is regenerated and listeners
        // are notified.
        List<Curve> availableCurves = curves.Where(c => c != null).ToList();
        curveShape.Regenerate(availableCurves, offset);
        changeNotifier.RaiseCurvesChanged(availableCurves);
    }

    private XYZ GetXYZOnPlane(Point pointMouseUser, UIView uiview)
    {
        // A true result from Configure ends the conversion with null.
        bool isNear = pluginHost.Configure(pointMouseUser);
        if (isNear) return null;
        XYZ xyz = pointConverter.ConvertPoint(pointMouseUser, uiview);
        if (xyz == null) return null;
        // A ray through the converted point along the view direction is handed to Project5, whose
        // result is the plane point.
        Line ray = Line.CreateUnbound(xyz, uiApp.ActiveUIDocument.ActiveGraphicalView.ViewDirection);
        XYZ ptCroped = viewProjector.Project5(ray);
        return ptCroped;
    }

    private double? GetOffset(CurveShape curveShape)
    {
        // The offset is the first item of the shape's view-state tuple.
        double? offset = curveShape.GetViewState().Item1;
        return offset;
    }

    private XYZ GetLineDirection(CurveShape curveShape)
    {
        // Uses the first Line among the shape's curves and returns null if there is none.
        Line line = curveShape.GetCurves().FirstOrDefault(c => c is Line) as Line;
        if (line == null) return null;
        return line.Direction.Normalize();
    }

    /// <summary>
    /// Reset and Clear bracket the pick on every path. Any exception, cancellation included,
    /// returns null. In line-drawing mode it also switches the selector back to curve selection.
    /// </summary>
    private XYZ PickPoint()
    {
        localizedStrings.Reset();
        try
        {
            return selection.PickPoint();
        }
        catch
        {
            bool b = curveTypeSelector.GetModifyMode().Equals(ModifyMode.DrawCurve) && curveTypeSelector.CurveType.Equals(EnvCurveType.Line);
            if (b)
                curveTypeSelector.Apply(ModifyMode.CurveSelection);
            return null;
        }
        finally
        {
            localizedStrings.Clear();
        }
    }

    #endregion View royale

    #region IPointCreator

    public IList<Curve> GetCurves()
    {
        // The fillet comes before the line, and nulls are dropped. Before any success, the list is
        // empty.
        IList<Curve> availableCurves = new List<Curve> { offsetCurve, lineWS }.Where(c => c != null).ToList();
        return availableCurves;
    }

    public CurveEndpoint GetEndpoint()
    {
        return curveEndpoint;
    }

    public CurveTypeCapabilities GetCapabilities()
    {
        return new CurveTypeCapabilities(EnvCurveType.Line);
    }

    public CurveSettings GetCurveSettings()
    {
        // Callers receive null and must handle it.
        return null;
    }

    #endregion IPointCreator

    /// <summary>
    /// The point picked after a highlighted point; null when the pick is cancelled.
    /// </summary>
    private XYZ PickAlignedPoint(XYZ highlighted)
    {
        // Only cancellation is caught. Other exceptions leave through MoveUntilPassedTolerance,
        // where disposing the unfinished group rolls it back.
        try
        {
            return selection.PickPoint();
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        {
            return null;
        }
    }
}
