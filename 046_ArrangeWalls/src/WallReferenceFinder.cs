/*
 * Finds the elements that patterns on walls must react to and turns their edges into plan lines.
 * The constructor unhides topography hidden lines when topography is a target and builds an
 * element filter from the chosen categories or types; RestoreCategoryVisibility should be called
 * afterwards to hide them again. FindWallReferences gathers References to visible matching host
 * and linked elements whose plan bounds meet the walls', using an R-tree; ComputeHeightRange casts
 * rays down at a projection's points to set its height range; ProjectReferences turns element
 * curves into ProjectionLines through a static curve cache.
 */
using ArrangeWalls.BL;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ArrangeWalls.Common.CurvesUtils;
using RTree;
using System.Collections.Generic;
using System.Linq;

internal sealed class WallReferenceFinder
{
    #region Private Fields

    private readonly Document _doc;
    private readonly UIDocument _uiDoc;
    private readonly View3D _view;
    private readonly ArrangeData _data;

    // 过滤器
    private ElementFilter _filter;
    private ReferenceIntersector ReferenceIntersector;

    // 精度
    private float _tol = 0.001f;
    /// <summary>
    /// Set only when this instance itself unhid the category, so RestoreCategoryVisibility hides
    /// nothing the user already had visible.
    /// </summary>
    private bool _isVisibleChanged = false;
    #endregion

    public WallReferenceFinder(View3D view, ArrangeData data)
    {
        _doc = view.Document;
        // ActiveGraphicalView of this UIDocument scopes every collector and visibility test, not
        // the view passed in; only the intersector uses that view.
        _uiDoc = new UIDocument(this._doc);
        _view = view;
        _data = data;

        this.ChangeVisible();
        this.CreateFilter(view);
    }
    /// <summary>
    /// Static, so entries outlive each finder and are shared by all of them; nothing here clears
    /// it. Each entry holds an element id, the box its curves were cut to, and the curves.
    /// </summary>
    public static List<(ElementId Id, BoundingBoxXYZ bbx, IEnumerable<Curve> cus)> CachedCurves = new List<(ElementId Id, BoundingBoxXYZ bbx, IEnumerable<Curve> cus)>();
    private void ChangeVisible()
    {
        try
        {
            if (_data.TargetCategories.Contains(BuiltInCategory.OST_Topography))
            {
                var isCateHidden = _view.GetCategoryHidden(new ElementId(BuiltInCategory.OST_TopographyHiddenLines));
                if (isCateHidden)
                {
                    Transaction tran = new Transaction(this._doc);
                    // A transaction is opened only when none is running; inside a caller's
                    // transaction the change joins it, and HasStarted stays false so the commit
                    // below is skipped.
                    if (!this._doc.IsModifiable)
                    {
                        tran.Start(StringPool.Get2(-430928297));
                    }

                    try
                    {
                        _view?.SetCategoryHidden(new ElementId(BuiltInCategory.OST_TopographyHiddenLines), false);
                        this._isVisibleChanged = true;
                    }
                    catch (System.Exception)
                    {
                    }

                    if (tran.HasStarted())
                    {
                        tran.Commit();
                    }
                }
            }
        }
        catch (System.Exception)
        {
        }
    }

    public void RestoreCategoryVisibility()
    {
        try
        {
            // Re-hides only what ChangeVisible showed, under the same transaction rule; the flag
            // is not reset.
            if (this._isVisibleChanged)
            {
                Transaction tran = new Transaction(this._doc);
                if (!this._doc.IsModifiable)
                {
                    tran.Start(StringPool.Get2(-430928261));
                }

                try
                {
                    _view?.SetCategoryHidden(new ElementId(BuiltInCategory.OST_TopographyHiddenLines), true);
                }
                catch (System.Exception)
                {
                }

                if (tran.HasStarted())
                {
                    tran.Commit();
                }
            }
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// Builds an OR of category filters in automatic mode, or an OR of type-id equality rules in
    /// manual mode. With an empty list the filter stays null, and no intersector is created.
    /// </summary>
    private void CreateFilter(View3D in3DView)
    {
        if (!this._data.IsManualSelection)
        {
            // LogicalOrFilter needs two filters, so the first category is paired with itself and
            // each further category wraps the previous filter in a new OR.
            if (this._data.TargetCategories.Any())
            {
                // 按选择的类型创建
                // 用第1个类型创建过滤器
                this._filter = new LogicalOrFilter(new ElementCategoryFilter(this._data.TargetCategories.First()), new ElementCategoryFilter(this._data.TargetCategories.First()));
                foreach (var cat in this._data.TargetCategories.Skip(1))
                {
                    this._filter = new LogicalOrFilter(this._filter
                        , new ElementCategoryFilter(cat));
                }
            }
        }
        else
        {
            // Item2 of each chosen element is matched against the type parameter, so every
            // instance of the chosen types passes, not only the picked elements.
            if (this._data.TargetElements.Any())
            {
                // 按选择的实例创建
                // 用实例类型id创建
                this._filter = new ElementParameterFilter(
                    ParameterFilterRuleFactory.CreateEqualsRule(
                        new ElementId(BuiltInParameter.ELEM_TYPE_PARAM),
                        this._data.TargetElements.First().Item2));
                // 几个实际创建几个
                foreach (var ele in this._data.TargetElements.Skip(1))
                {
                    this._filter = new LogicalOrFilter(this._filter
                        , new ElementParameterFilter(
                            ParameterFilterRuleFactory.CreateEqualsRule(
                                new ElementId(BuiltInParameter.ELEM_TYPE_PARAM),
                                ele.Item2)));
                }
            }
        }

        if (this._filter is null) return;
        this.ReferenceIntersector = new ReferenceIntersector(this._filter, FindReferenceTarget.All, in3DView);
        this.ReferenceIntersector.FindReferencesInRevitLinks = this._data.AnalyzeLinks;
    }

    // 存储已经创建好的缓存
    public static IEnumerable<Curve> GetCachedCurves(Element e, BoundingBoxXYZ lineBox)
    {
        // 有包围盒信息的情况下的缓存
        var t = WallReferenceFinder.CachedCurves
            .FirstOrDefault(v => v.Id == e.Id);

        // A cache miss gives the default tuple, whose Id is null. A null lineBox accepts cached
        // curves whatever box they were cut to; otherwise the stored box must match.
        if (t.Id != null)
        {
            if (lineBox is null)
            {
                return t.cus;
            }
            else if (GeometryExtensions.IsSameBounds(t.bbx, lineBox))
            {
                return t.cus;
            }
        }

        // The Where is deferred, so the cache holds the filtered sequence itself and the null
        // check runs again each time it is enumerated.
        var values = CurveExtractor.ExtractCurves(e, lineBox).Where(c => !(c is null));
        WallReferenceFinder.CachedCurves.Add((e.Id, lineBox, values));
        return values;
    }

    public List<Reference> FindWallReferences(IEnumerable<Wall> walls)
    {
        var freezeCurves = new List<Reference>();

        // Without a valid filter, or with no walls, an empty list is returned.
        if (this._filter?.IsValidObject != true || !walls.Any()) return freezeCurves;

        var moveRectangle = walls != null ? GeometryExtensions.GetElementBounds(walls, this._tol) : null;

        var eles =
            new FilteredElementCollector(this._doc, this._uiDoc.ActiveGraphicalView.Id)
            .WhereElementIsNotElementType()
            .WherePasses(this._filter)
            .Where(this.IsVisible)
            .ToList();

        if (eles.Any())
        {
            // The tree is rebuilt on each call. Rectangles have zero Z, so the test is in plan
            // only, and elements without a bounding box never enter the tree and so are dropped.
            var spatialIndex = new RTree<Element>();
            eles.ForEach(ele =>
            {
                var box = ele.get_BoundingBox(null);
                if (box is null)
                {
                    return;
                }
                var pnts = GeometryExtensions.GetCorners(box, true);
                var rect = new RTree.Rectangle(
                    (float)pnts.Min(i => i.X) - _tol,
                    (float)pnts.Min(i => i.Y) - _tol,
                    (float)pnts.Max(i => i.X) + _tol,
                    (float)pnts.Max(i => i.Y) + _tol,
                    0f,
                    0f);

                spatialIndex.Add(rect, ele);
            });
            eles = spatialIndex.Intersects(moveRectangle);
        }

        foreach (var ele in eles)
        {
            freezeCurves.Add(new Reference(ele));
        }

        if (this._data.AnalyzeLinks)
        {
            var links =
                new FilteredElementCollector(_doc, _uiDoc.ActiveGraphicalView.Id).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>()
                    .Where(this.IsVisible);

            foreach (var link in links)
            {
                try
                {
                    var rstree = new RTree<Element>();
                    // Link corners are moved into host coordinates before the min and max are
                    // taken, so a rotated link still gets a host-aligned box.
                    var rTransform = link.GetTotalTransform();
                    // Link elements are filtered by category or type only; visibility is checked
                    // for the link instance alone.
                    var llm = new FilteredElementCollector(link.GetLinkDocument())
                        .WhereElementIsNotElementType().WherePasses(this._filter);

                    foreach (var l in llm)
                    {
                        var box = l.get_BoundingBox(null);

                        if (box is null)
                        {
                            continue;
                        }
                        var bps = GeometryExtensions.GetCorners(box, true);
                        var linkpnts = bps.Select(p => rTransform.OfPoint(p));
                        var rectLink = new RTree.Rectangle(
                            (float)linkpnts.Min(i => i.X) - _tol,
                            (float)linkpnts.Min(i => i.Y) - _tol,
                            (float)linkpnts.Max(i => i.X) + _tol,
                            (float)linkpnts.Max(i => i.Y) + _tol,
                            0f,
                            0f);

                        rstree.Add(rectLink, l);
                    }

                    var list = rstree.Intersects(moveRectangle);
                    foreach (var ele in list)
                    {
                        var phel = new Reference(ele);
                        // A Reference to a link element is turned into a link reference so the
                        // host document can use it.
                        phel = phel.CreateLinkReference(link);
                        freezeCurves.Add(phel);
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        return freezeCurves;
    }

    public void ComputeHeightRange(Projection projection)
    {
        if (this.ReferenceIntersector is null) return;
        var reflines = new Dictionary<ElementId, List<Autodesk.Revit.DB.Reference>>();
        foreach (var pnt in projection.LayerPoints)
        {
            // Each layer point is lifted to MaxCoordinate and cast straight down, so every
            // filtered element below it in plan can be hit.
            var refs = this.ReferenceIntersector?.Find(GeometryExtensions.WithZ(pnt, UnitConversion.MaxCoordinate), XYZ.BasisZ.Negate())
                .Where(r => !(r is null));

            foreach (var r in refs)
            {
                var refObj = r.GetReference();
                if (refObj is null)
                {
                    continue;
                }

                // A hit in a link carries the link instance as ElementId and the element inside as
                // LinkedElementId, so hits are grouped by the element actually struck.
                var id = refObj.LinkedElementId.Equals(ElementId.InvalidElementId) ? refObj.ElementId : refObj.LinkedElementId;
                if (!reflines.ContainsKey(id))
                {
                    reflines.Add(id, new List<Autodesk.Revit.DB.Reference> { refObj });
                }
                else
                {
                    reflines[id].Add(refObj);
                }
            }
        }

        if (!reflines.Any()) return;

        // Each element gives its highest hit; distinct heights, ascending, form the range.
        // Example: tops at 3.0 and 10.0 set Start 3.0 and End 10.0; with 1.0, 3.0 and 10.0 only
        // End becomes 10.0 and Start stays as it was.
        var layers = reflines.Select(kvp => kvp.Value.Max(r => r.GlobalPoint.Z)).Distinct().OrderBy(i => i).ToList();
        projection.EndParameter = layers.Last();
        if (layers.Count().Equals(2))
        {
            projection.StartParameter = layers.First();
        }
    }

    /// <summary>
    /// The edges of the referenced elements (host or linked) inside the walls' bounds, each with its
    /// line on the plane Z = 0 on the given side: its start point is where the path is sampled, so
    /// that the pattern breaks where an element's edge ends. Near the projections only, when there
    /// are any; curves given are used instead of the elements' own.
    /// </summary>
    public IEnumerable<ProjectionLine> ProjectReferences(List<Reference> references, List<Projection> projections, bool isExterior, BoundingBoxXYZ wallBounds, IEnumerable<Curve> curves)
    {
        if (curves == null)
        {
            var found = new List<Curve>();
            foreach (var reference in references)
            {
                var element = _doc.GetElement(reference);
                // Host elements need no transform; a link reference names the link instance, so
                // the element is fetched from the link document and its curves moved by the link's
                // transform.
                var transform = Transform.Identity;
                if (element is RevitLinkInstance link)
                {
                    element = link.GetLinkDocument()?.GetElement(reference.LinkedElementId);
                    transform = link.GetTotalTransform();
                }

                if (element == null)
                    continue;

                // Cached curves are in the element's own document coordinates; CreateTransformed
                // returns new curves, so the cache itself is not moved.
                found.AddRange(GetCachedCurves(element, wallBounds).Select(c => c.CreateTransformed(transform)));
            }

            curves = found;
        }

        if (projections != null && projections.Any())
            curves = CurveExtractor.FilterCurvesNearPoints(projections, curves);

        var lines = new List<ProjectionLine>();
        foreach (var curve in curves)
        {
            XYZ start = isExterior ? curve.GetEndPoint(0) : curve.GetEndPoint(1);
            XYZ end = isExterior ? curve.GetEndPoint(1) : curve.GetEndPoint(0);
            // Skips curves shorter than _tol and those whose plan shadow is shorter, such as a
            // vertical edge from (0,0,0) to (0,0,5), which would give a zero-length projection.
            if (start.DistanceTo(end) < _tol || GeometryExtensions.WithZ(start, 0d).DistanceTo(GeometryExtensions.WithZ(end, 0d)) < _tol)
                continue;

            // Only the endpoints are kept, so an arc is replaced by its chord in both lines.
            lines.Add(new ProjectionLine
            {
                Source = Line.CreateBound(start, end),
                Projection = Line.CreateBound(GeometryExtensions.WithZ(start, 0d), GeometryExtensions.WithZ(end, 0d))
            });
        }

        return lines;
    }

    bool IsVisible(Element ele) => !ele.IsHidden(_uiDoc.ActiveGraphicalView);
    bool IsVisible(RevitLinkInstance line) => !line.IsHidden(_uiDoc.ActiveGraphicalView);
}
