/*
 * Collects points from user clicks on given elements in the active view, snapping each click to
 * curve endpoints or midpoints and passing the points on to an IPointSink. PickPoints initializes
 * the collaborators, seeds the sink with any initial points, and repeats TrySelectElement until it
 * returns true. Each accepted click is projected onto the view's sketch plane and added in its own
 * transaction. After the loop the sink's points are read back, then Finish and the factory reset
 * each run in separate transactions. The files extracted for the snap labels are deleted in a
 * finally block, however picking ends.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using SoftscapeArea.VelveRa.SelectionRegionProviderNS;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class SketchPointPicker : PickerBase
{
    private readonly SelectionFilterBase _es;
    private readonly IPointSink _ps;
    private readonly PickState _as;
    private readonly ViewChangeHandler _rs;

    private Document _doc;
    private PlanePointSelectionFilter _sp;
    private UIDocument _uiDoc;

    public SketchPointPicker(SelectionFilterBase es, IPointSink ps, PickState @as, ViewChangeHandler rs)
    {
        _es = es;
        _ps = ps;
        _as = @as;
        _rs = rs;
    }

    /// <summary>
    /// isHorizontal only reaches _rs.SetActive, and does so before any picking starts.
    /// </summary>
    public IList<XYZ> PickPoints(UIApplication uiApplication, List<ElementId> elIds, bool isHorizontal, List<XYZ> initialPoints = null)
    {
        Init(uiApplication);
        SetHorizontal(isHorizontal);
        Dictionary<ItemKey, string> snapCategories = null;
        try
        {
            snapCategories = EmbeddedResources.ExtractEmbeddedFiles();
            DrawSettings p = new DrawSettings
            {
                DefaultWidth = 8,
                IsEnabled = true,
                LabelsByKey = snapCategories
            };

            // The null check comes first so that HasItems is never handed a null list.
            if (initialPoints != null && CollectionChecks.HasItems(initialPoints))
            {
                _ps.AddPoints(initialPoints);
            }

            // The body is empty because every pass adds at most one point inside TrySelectElement.
            do
            {

            }
            while (!TrySelectElement(p, elIds));
            // Points are read before CreateSelectionRegion calls _ps.Finish.
            IList<XYZ> result = GetPointsAfter();
            CreateSelectionRegion();
            StartAutoChangeDimension();
            return result;
        }
        finally
        {
            EmbeddedResources.DeleteExtractedFiles(snapCategories);
        }
    }

    private IList<XYZ> GetPointsAfter()
    {
        switch (_as.SelectionAction)
        {
            // Any status other than None yields an empty list, discarding the points held by the
            // sink.
            case PickStatus.None:
                return _ps.GetPoints();
            default:
                return new List<XYZ>();
        }
    }

    private bool TrySelectElement(DrawSettings p, List<ElementId> elIds)
    {
        HighlightController filter = null;
        try
        {
            // Each curve gives three snap candidates: its two endpoints and its midpoint at
            // normalized parameter 0.5. For example, a line from (0,0,0) to (10,0,0) gives
            // (0,0,0), (10,0,0) and (5,0,0).
            List<SketchRequest> items = new List<SketchRequest>();
            foreach (var item in elIds)
            {
                Element el = _doc.GetElement(item);
                Element ell = el;
                // IncludeNonVisibleObjects lets curves hidden in the view still give candidates.
                // Only top-level Curve objects are taken, so curves nested inside geometry
                // instances are not searched.
                Options options = new Options
                {
                    ComputeReferences = true,
                    IncludeNonVisibleObjects = true
                };
                foreach (Curve c in ell.get_Geometry(options).OfType<Curve>().ToList())
                {
                    List<ElementId> ids = new List<ElementId>() { el.Id };
                    for (int i = 0; i < 2; i++)
                    {
                        items.Add(new SketchRequest(c.GetEndPoint(i), ids, ItemKey.CategoryEndPoint));
                    }
                    items.Add(new SketchRequest(c.Evaluate(0.5, true), ids, ItemKey.CategoryMidPoint));
                }
            }

            filter = new HighlightController(_doc, items, p);
            filter.AttachServer();
            // The status is reset before every pick, so a value read after the loop reflects only
            // the last pass.
            _as.SelectionAction = PickStatus.None;
            _sp.SetAllowedIds(elIds);
            XYZ point = _uiDoc.Selection.PickObject(
                ObjectType.PointOnElement,
                new LoggingSelectionFilter(filter, _sp),
                Localizer.Translate(ResourceStrings.Get(-1037879592))).GlobalPoint;

            // The controller's current target replaces the clicked point unless its mode is
            // Nearest, so the point snaps to the exact endpoint or midpoint.
            SketchRequest target = filter.currentTarget;
            if (target != null && target.GetMode() != ItemKey.CategoryNearest)
            {
                point = target.GetOrigin();
            }

            AddPoint(point);
            return SelectionProvider.ExitSelectionRegion;
        }
        catch (Exception)
        {
            filter?.DetachServer();
            return true;
        }
        finally
        {
            filter?.DetachServer();
        }
    }

    private void StartAutoChangeDimension()
    {
        using (Transaction t = new Transaction(_doc))
        {
            t.Start(ResourceStrings.Get(-1037880215));
            _rs.ResetFactories();
            t.Commit();
        }
    }

    private void SetHorizontal(bool isHorizontal)
    {
        _rs.SetActive(isHorizontal);
    }

    private void CreateSelectionRegion()
    {
        using (Transaction t = new Transaction(_doc))
        {
            t.Start(ResourceStrings.Get(-1037880215));
            _ps.Finish();
            t.Commit();
        }
    }

    private void AddPoint(XYZ point)
    {
        using (Transaction t = new Transaction(_doc))
        {
            t.Start(ResourceStrings.Get(-1037880215));
            XYZ projected = ProjectToSketchPlane(point);
            _ps.AddPoint(projected);
            t.Commit();
        }
    }

    /// <summary>
    /// Intersects the line through the point along the view direction with the sketch plane. Both
    /// points are moved into plane coordinates, where the plane is z = 0. With sorted z values of
    /// -2 and 3, factor is 2/5 = 0.4, and the result is p0 + (p1 - p0)·0.4, which has z = 0. A z
    /// difference under 0.001 means the line runs parallel to the plane.
    /// </summary>
    private XYZ ProjectToSketchPlane(XYZ point)
    {
        Plane plane = _uiDoc.ActiveGraphicalView.SketchPlane.GetPlane();
        Transform transform = GetPlaneTransform(plane);
        IEnumerable<XYZ> localPoints = new List<XYZ>
        {
            point,
            point + _uiDoc.ActiveGraphicalView.ViewDirection
        }.Select(transform.Inverse.OfPoint);
        List<XYZ> sorted = localPoints.OrderBy(x => x.Z).ToList();
        if (Math.Abs(sorted[1].Z - sorted[0].Z) < 0.001)
        {
            return null;
        }
        double factor = (0d - sorted[0].Z) / (sorted[1].Z - sorted[0].Z);
        XYZ local = sorted[0] + (sorted[1] - sorted[0]).Normalize() * sorted[0].DistanceTo(sorted[1]) * factor;
        return transform.OfPoint(local);
    }

    private Transform GetPlaneTransform(Plane plane)
    {
        // Local z measures distance along the plane normal, which is all the projection relies on.
        // Y is derived from X and Z so that all three axes are set.
        Transform transform = Transform.Identity;
        transform.Origin = plane.Origin;
        transform.BasisX = plane.XVec;
        transform.BasisZ = plane.Normal;
        transform.BasisY = transform.BasisX.CrossProduct(transform.BasisZ).Normalize();
        return transform;
    }

    private void Init(UIApplication uiApplication)
    {
        // _ps is initialized before _es.CreatePointFilter receives it. The document and UI
        // document are taken from whichever document is active at call time.
        _ps.Initialize(uiApplication);
        _doc = uiApplication.ActiveUIDocument.Document;
        _sp = _es.CreatePointFilter(uiApplication.ActiveUIDocument, _ps);
        _uiDoc = uiApplication.ActiveUIDocument;
        _rs.Initialize(uiApplication);
    }
}
