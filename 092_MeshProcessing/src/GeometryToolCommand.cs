/*
 * Runs an interactive Revit session that first fills a surface with random points and then lets
 * the user edit it by picking in the view until the mode in _context.Session becomes None.
 * RunInTransactionGroup groups every edit under one TransactionGroup, and each edit commits its
 * own Transaction through _drawingChanger. TaskIsFinished is called repeatedly and runs one
 * picking round for the current mode. Handle_KeyDown is the only writer of a new mode while the
 * loop runs, apart from the pickers, which set None on cancel. The finally block detaches the key
 * handler, stops the visualisator and refreshes the view, even if the session throws.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CGALDotNetGeometry.Numerics;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class GeometryToolCommand : BaseTask
{
    /// <summary>
    /// Receives every geometry change the session makes: set, remove, move, raise, set elevation
    /// and split line.
    /// </summary>
    private readonly EditToolBase _drawingChanger;
    private readonly ContextBase _context;
    /// <summary>
    /// Used only once, to create the shape at the start of the session.
    /// </summary>
    private readonly HostContext _artificialTinDeserializer;
    private readonly IMapReference _mapReference;
    private readonly IDirectContextVisualisator _directContextVisualisator;
    /// <summary>
    /// These three are null until Init runs, so every method below depends on Init having been
    /// called first.
    /// </summary>
    private UIApplication _uiApp;
    private Document _doc;
    private Selection _sel;

    public GeometryToolCommand(
        EditToolBase drawingChanger,
        ContextBase context,
        HostContext artificialTinDeserializer,
        IMapReference mapReference,
        IDirectContextVisualisator directContextVisualisator)
    {
        _drawingChanger = drawingChanger;
        _context = context;
        _artificialTinDeserializer = artificialTinDeserializer;
        _mapReference = mapReference;
        _directContextVisualisator = directContextVisualisator;
    }

    public void RunInTransactionGroup(UIApplication uIApplication)
    {
        // Init runs inside the try so that the cleanup in finally runs whichever step throws.
        try
        {
            Init(uIApplication);

            using (var transactionGroup = new TransactionGroup(_doc, "testando"))
            {
                transactionGroup.Start();

                // Assimilate is reached only if RunInternal returns normally; if it throws, the
                // group is disposed without being assimilated, so Revit rolls it back.
                RunInternal();

                transactionGroup.Assimilate();
            }
        }
        finally
        {
            _mapReference.RemoveKeyDownEventHandler(Handle_KeyDown);
            _directContextVisualisator.Stop();
            _uiApp.ActiveUIDocument.RefreshActiveView();
        }
    }

    /// <summary>
    /// Seeds the surface first, then keeps handling picks until the mode becomes None.
    /// </summary>
    private void RunInternal()
    {
        SelectToCommandTask();

        GetCorrectTimeToWait();
    }

    private void SelectToCommandTask()
    {
        // Shape creation and the initial point set are committed together in one transaction.
        using (var tr = new Transaction(_doc, "Make Pts ||"))
        {
            tr.Start();

            _artificialTinDeserializer.CreateShape(_doc);

            var points = GetInputPts();

            _drawingChanger.SetPoints(points);

            tr.Commit();
        }
    }

    /// <summary>
    /// Generates 1000 random points in the square from -100 to 100 on each axis, rounded to two
    /// decimals. For example, NextDouble 0.25 gives -100 + 0.25 * 200 = -50. Distinct drops points
    /// that rounding made equal, so fewer than 1000 points can be returned. Every point gets z = 0.
    /// </summary>
    private IList<XYZ> GetInputPts()
    {
        var rnd = new Random();
        List<Point2d> points = new List<Point2d>();
        int max = 100;
        for (int i = 0; i < 1000; i++)
        {
            points.Add(new Point2d(Math.Round(-max + rnd.NextDouble() * 2 * max, 2), Math.Round(-max + rnd.NextDouble() * 2 * max, 2)));
        }

        var result = points.Distinct().ToList().Select(p => new XYZ(p.X, p.Y, 0)).ToList();
        return result;
    }

    /// <summary>
    /// Each TaskIsFinished call blocks inside a pick, so the loop moves on once per user action and
    /// exits only when the mode is None.
    /// </summary>
    private void GetCorrectTimeToWait()
    {
        for (;;)
        {
            if (TaskIsFinished())
                break;
        }
    }

    /// <summary>
    /// Returns true only for None. Every other known mode performs one editing round and returns
    /// false, so the loop continues. An unknown mode throws.
    /// </summary>
    private bool TaskIsFinished()
    {
        switch (_context.Session)
        {
            case SessionContext.None:
                return true;

            case SessionContext.PtElevUp:
                UpdateWithSinglePt();
                break;

            case SessionContext.PtChangeElev:
                LowerWithSinglePt();
                break;

            case SessionContext.PtMoveHorizontal:
                MoveHorizontalBetweenTwoPts();
                break;

            case SessionContext.Line:
                UpdateTravelBetweenTwoPts();
                break;

            case SessionContext.MakePt:
                MakePts();
                break;

            case SessionContext.DelPt:
                DelPts();
                break;

            case SessionContext.TriangleDel:
                DelTriangle();
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
        return false;
    }

    /// <summary>
    /// A cancelled pick throws. If the mode is still TriangleDel, the user cancelled directly and
    /// the session ends with None. If a key has already changed the mode, null is returned so the
    /// next loop round uses the new mode.
    /// </summary>
    private Face GetASurface()
    {
        try
        {
            var reference = _sel.PickObject(ObjectType.Face);
            var picked = _doc.GetElement(reference).GetGeometryObjectFromReference(reference) as Face;
            return picked;
        }
        catch (Exception ex)
        {
            if (_context.Session != SessionContext.TriangleDel)
                return null;

            _context.Session = SessionContext.None;

            return null;
        }
    }

    private void DelPts()
    {
        var pt = GetAPointReference(_context.Session);
        if (pt is null)
            return;

        DelPoints(pt);
    }

    private void DelPoints(Reference edgePt)
    {
        using (var tr = new Transaction(_doc, "Delete Pt"))
        {
            tr.Start();

            // Uses the coordinate of the first Point in the picked element's geometry, so the
            // element is expected to contain a Point.
            var gPt = _doc.GetElement(edgePt).get_Geometry(new Options()).OfType<Point>().FirstOrDefault().Coord;

            _drawingChanger.RemovePoint(gPt);
            tr.Commit();
        }
    }

    private void UpdateTravelBetweenTwoPts()
    {
        // Cancelling either pick abandons both, and nothing changes.
        var edgeFirstPt = GetAPointReference(_context.Session);
        if (edgeFirstPt is null)
            return;

        var edgeSecondPt = GetAPointReference(_context.Session);
        if (edgeSecondPt is null)
            return;

        var firstPoint = _doc.GetElement(edgeFirstPt).get_Geometry(new Options()).OfType<Point>().FirstOrDefault().Coord;
        var secondPoint = _doc.GetElement(edgeSecondPt).get_Geometry(new Options()).OfType<Point>().FirstOrDefault().Coord;

        UpdateElev(firstPoint, secondPoint);
    }

    private void DelTriangle()
    {
        var triangle = GetASurface();
        if (triangle is null)
            return;

        DelTriangle(triangle);
    }

    /// <summary>
    /// Triangulates the picked face and passes the vertices of that triangulation to SetPoints.
    /// </summary>
    private void DelTriangle(Face triangle)
    {
        using (var tr = new Transaction(_doc, "Change"))
        {
            tr.Start();

            var rv = triangle.Triangulate();
            var pts = rv.Vertices;

            _drawingChanger.SetPoints(pts);
            tr.Commit();
        }
    }

    private void MakePts()
    {
        var pt = GetValidMousePointInModel(_context.Session);
        if (pt is null)
            return;

        // Random.Next excludes its upper bound, so the new z is an integer from -5 to 4.
        var newPt = new XYZ(pt.X, pt.Y, new Random().Next(-5, 5));
        MakePt(newPt);
    }

    /// <summary>
    /// PickPoint returns a point in the model rather than on an element. Cancel handling follows
    /// the same pattern as GetASurface, but it compares against the mode passed in.
    /// </summary>
    private XYZ GetValidMousePointInModel(SessionContext dirState)
    {
        try
        {
            return _sel.PickPoint();
        }
        catch (Exception ex)
        {
            if (_context.Session != dirState)
                return null;

            _context.Session = SessionContext.None;

            return null;
        }
    }

    private void MakePt(XYZ newPt)
    {
        using (var tr = new Transaction(_doc, "Make Pt"))
        {
            tr.Start();

            _drawingChanger.SetPoints(new List<XYZ> { newPt });
            tr.Commit();
        }
    }

    /// <summary>
    /// Picks a point on any element without a filter and returns its global position.
    /// GetAPointReference instead applies DocumentSelectionFilter and returns the Reference itself.
    /// </summary>
    private XYZ GetASinglePoint(SessionContext dirState)
    {
        try
        {
            Reference r = _sel.PickObject(
                ObjectType.PointOnElement);
            return r.GlobalPoint;
        }
        catch (Exception ex)
        {
            if (_context.Session != dirState)
                return null;

            _context.Session = SessionContext.None;

            return null;
        }
    }

    private Reference GetAPointReference(SessionContext dirState)
    {
        try
        {
            return _sel.PickObject(
                ObjectType.PointOnElement, new DocumentSelectionFilter(_doc));
        }
        catch (Exception ex)
        {
            if (_context.Session != dirState)
                return null;

            _context.Session = SessionContext.None;

            return null;
        }
    }

    private void Init(UIApplication uIApplication)
    {
        _uiApp = uIApplication;
        _doc = uIApplication.ActiveUIDocument.Document;
        _drawingChanger.UpdateUIDocument(_uiApp.ActiveUIDocument);
        // Sets the starting mode to MakePt, so the first loop rounds create points.
        _context.Session = SessionContext.MakePt;
        _sel = uIApplication.ActiveUIDocument.Selection;
        // This runs before the key handler is attached, so it has already been called before any
        // key can trigger SendEscape.
        WindowKeySender.CaptureWindowHandle(uIApplication);

        _mapReference.OnKeyDownEventHandler(Handle_KeyDown);
        _directContextVisualisator.Start(_uiApp.ActiveUIDocument);
    }

    /// <summary>
    /// Each key sets a mode, then sends Escape to cancel the pick waiting in the old mode. That
    /// pick's catch sees a changed state and returns null, so the session keeps running. The key of
    /// the mode already running does nothing. Key codes are compared with uppercase letters; other
    /// keys are ignored.
    /// </summary>
    private void Handle_KeyDown(int obj)
    {
        if (obj == 'A' && _context.Session != SessionContext.MakePt)
        {
            _context.Session = SessionContext.MakePt;
            WindowKeySender.SendEscape();
        }

        if (obj == 'D' && _context.Session != SessionContext.PtChangeElev)
        {
            _context.Session = SessionContext.PtChangeElev;
            WindowKeySender.SendEscape();
        }

        if (obj == 'E' && _context.Session != SessionContext.PtElevUp)
        {
            _context.Session = SessionContext.PtElevUp;
            WindowKeySender.SendEscape();
        }

        if (obj == 'F' && _context.Session != SessionContext.TriangleDel)
        {
            _context.Session = SessionContext.TriangleDel;
            WindowKeySender.SendEscape();
        }

        if (obj == 'M' && _context.Session != SessionContext.PtMoveHorizontal)
        {
            _context.Session = SessionContext.PtMoveHorizontal;
            WindowKeySender.SendEscape();
        }

        if (obj == 'R' && _context.Session != SessionContext.DelPt)
        {
            _context.Session = SessionContext.DelPt;
            WindowKeySender.SendEscape();
        }

        if (obj == 'S' && _context.Session != SessionContext.Line)
        {
            _context.Session = SessionContext.Line;
            WindowKeySender.SendEscape();
        }
    }

    private void LowerWithSinglePt()
    {
        var pt = GetASinglePoint(_context.Session);
        if (pt is null)
            return;

        LowerElev(pt);
    }

    /// <summary>
    /// One picked point on an element is moved by the vector between two model points. For example,
    /// a pick from (1,1,0) to (4,5,0) moves it by (3,4,0).
    /// </summary>
    private void MoveHorizontalBetweenTwoPts()
    {
        var pt = GetASinglePoint(_context.Session);
        if (pt is null)
            return;

        var fromPt = GetValidMousePointInModel(_context.Session);
        if (fromPt is null)
            return;

        var toPt = GetValidMousePointInModel(_context.Session);
        if (toPt is null)
            return;

        using (var tr = new Transaction(_doc, "Change"))
        {
            tr.Start();

            _drawingChanger.MovePoints(new List<XYZ> { pt }, toPt - fromPt);
            tr.Commit();
        }
    }

    private void UpdateWithSinglePt()
    {
        var pt = GetASinglePoint(_context.Session);
        if (pt is null)
            return;

        UpdateElev(pt);
    }

    private void LowerElev(XYZ pt)
    {
        using (var tr = new Transaction(_doc, "Change"))
        {
            tr.Start();

            // Passes the picked point with -10 to SetElevation.
            _drawingChanger.SetElevation(new List<XYZ> { pt }, -10);
            tr.Commit();
        }
    }

    private void UpdateElev(XYZ pt)
    {
        using (var tr = new Transaction(_doc, "Change"))
        {
            tr.Start();

            // Raises the single picked point by 10.
            _drawingChanger.RaisePoints(new List<XYZ> { pt }, 10);
            tr.Commit();
        }
    }

    private void UpdateElev(XYZ pt1, XYZ pt2)
    {
        using (var tr = new Transaction(_doc, "Change"))
        {
            tr.Start();

            // The two picked points become the ends of a split line.
            _drawingChanger.AddSplitLine(pt1, pt2);
            tr.Commit();
        }
    }
}
