/*
 * Caches and tracks the curves and single points a user picks on topography, and drives their
 * preview and cleanup in the given document. Picked references resolve to curve sets built by the
 * curve set factory, including sets from linked files moved into host coordinates. The sets are
 * cached under the reference and under every curve element chained to it. Free points are created
 * raised by the view model's height and remembered with their base position, so later elevation
 * changes can move them back over that base. Init must run before any other call, since it sets
 * the document and all three caches.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeCurveSetFactoryNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeEdgeCollectorNS
{
    internal class SurfaceFromEdgeCollector : ISurfaceFromEdgeCollector
    {
        /// <summary>
        /// Cache of curve sets per picked reference; every reference in one chain of joined curve
        /// elements maps to the same list instance, so a curve can appear under several keys.
        /// </summary>
        private Dictionary<Reference, IList<CurveSet>> _referenceToCurveSetDict;
        private ISurfaceFromEdgeCurveSetFactory _curveSetFactory;
        private readonly IFiltersFactory _filtersFactory;
        private readonly ITopoManager _topoManager;
        private readonly ITopoPointsFactory _topoPointsFactory;
        private readonly ITopoPointsDeleter _topoPointsDeleter;
        /// <summary>
        /// Points made by GetPoint when no existing point lies within tolerance;
        /// DeleteHighlightedPoints clears it.
        /// </summary>
        private IList<ITopoPoint> _createdTopoPoints;
        private Document _doc;
        /// <summary>
        /// Maps each created point to the unraised position it was created from, used to recompute
        /// its height.
        /// </summary>
        private Dictionary<ITopoPoint, XYZ> _basePointToTopoPoint;

        public SurfaceFromEdgeCollector(ISurfaceFromEdgeCurveSetFactory curveSetFactory, IFiltersFactory filtersFactory, ITopoManager topoManager, ITopoPointsFactory topoPointsFactory, ITopoPointsDeleter topoPointsDeleter)
        {
            _curveSetFactory = curveSetFactory;
            _filtersFactory = filtersFactory;
            _topoManager = topoManager;
            _topoPointsFactory = topoPointsFactory;
            _topoPointsDeleter = topoPointsDeleter;
        }

        public HighlightedCurve GetNearestCurve(Reference reference)
        {
            // Returns null when no curve set survives the contour filter; otherwise the set's
            // nearest curve to the picked point.
            var curveSet = GetOrCreateCurveSet(reference, _doc.GetElement(reference));
            if (curveSet == null)
            {
                return null;
            }

            return curveSet.GetNearest(reference.GlobalPoint);
        }

        private CurveSet GetOrCreateCurveSet(Reference reference, Element elem)
        {
            // Lookup matches by element ids, not reference identity, so a new Reference to an
            // already cached element still hits the cache.
            var curveSets = GetCurveSets(reference);
            if (curveSets == null)
            {
                curveSets = CreateCurveSets(reference, elem);
            }

            var point = reference.GlobalPoint;
            // Picks the set closest to the picked global point; returns null if the list is empty
            // or all sets are filtered out.
            return curveSets.Where(FilterContourIsNeeded).OrderBy(x => x.GetMinimalDistance(point)).FirstOrDefault();
        }

        private bool FilterContourIsNeeded(CurveSet curveSet)
        {
            // Contour sets are offered only when the view model allows contours to be selected;
            // non-contour sets always pass.
            return IoCContainer.ViewModelManager.SurfaceFromEdgeAreContoursInTopoSelectable() || !curveSet.IsCountours;
        }

        private IList<CurveSet> CreateCurveSets(Reference reference, Element elem)
        {
            var curveSets = CreateAllCurveSets(reference, elem);
            AddToDictionary(reference, curveSets, elem);
            return curveSets;
        }

        private void AddToDictionary(Reference reference, IList<CurveSet> curveSets, Element elem)
        {
            // For a linked file, ids and the element lookup must use the link document and the
            // linked id, not the host.
            var revitLinkInstance = elem as RevitLinkInstance;
            var isLink = revitLinkInstance != null;
            var doc = isLink ? revitLinkInstance.GetLinkDocument() : elem.Document;
            var elementId = isLink ? reference.LinkedElementId : reference.ElementId;
            // An element that fails the curve filter is cached only under the picked reference
            // itself, with no chain search.
            if (!_filtersFactory.CurveElementFilter().PassesFilter(doc.GetElement(elementId)))
            {
                if (_referenceToCurveSetDict.ContainsKey(reference))
                {
                    return;
                }

                _referenceToCurveSetDict.Add(reference, curveSets);
                return;
            }

            // Every element joined end to end with the picked one gets its own key pointing at the
            // same curve sets, so picking any of them later reuses this list.
            var elements = FindChainedElements(doc.GetElement(elementId)).Select(doc.GetElement);
            var references = elements.Select(s => new Reference(s));
            if (isLink)
            {
                // Link references are rebuilt against the instance so they carry the same
                // ElementId and LinkedElementId pair that AreSame compares.
                references = references.Select(s=>s.CreateLinkReference(revitLinkInstance));
            }
            foreach (var pointReference in references)
            {
                // Keys already present keep their earlier list instead of throwing on a duplicate
                // add.
                if (_referenceToCurveSetDict.ContainsKey(pointReference))
                {
                    continue;
                }

                _referenceToCurveSetDict.Add(pointReference, curveSets);
            }
        }

        /// <summary>
        /// Depth-first walk over curve elements joined at either end of each curve; the start
        /// element is included only if it has a LocationCurve.
        /// </summary>
        private IEnumerable<ElementId> FindChainedElements(Element startElement)
        {
            var chain = new HashSet<ElementId>();
            var stack = new Stack<Element>();
            stack.Push(startElement);
            while (stack.Count > 0)
            {
                var element = stack.Pop();
                if (element.Location is not LocationCurve locationCurve)
                {
                    continue;
                }

                chain.Add(element.Id);
                // Unbounded or closed curves are kept in the chain but not expanded, since they
                // have no two free ends to follow.
                if (!locationCurve.Curve.IsBound || locationCurve.Curve.IsClosed)
                {
                    continue;
                }

                // Neighbours come from joins at end 0 and end 1 and must be unvisited, pass the
                // curve filter, have a location curve and really share an endpoint.
                var neighborElements
                    = Enumerable.Range(0, 2).SelectMany(x => locationCurve.get_ElementsAtJoin(x).Cast<Element>())
                        .Where(x => !chain.Contains(x.Id))
                        .Where(_filtersFactory.CurveElementFilter().PassesFilter)
                        .Where(x => x.Location is LocationCurve)
                        .Where(x => AreConnectedLocationCurves(x.Location as LocationCurve, locationCurve));

                foreach (var neighborElement in neighborElements)
                {
                    stack.Push(neighborElement);
                }
            }

            // The hash set keeps each id once even if an element was pushed twice before being
            // visited.
            return chain;
        }

        private bool AreConnectedLocationCurves(LocationCurve argLocation, LocationCurve locationCurve)
        {
            var firstPoints = Enumerable.Range(0, 2).Select(argLocation.Curve.GetEndPoint).ToList();
            var secondPoints = Enumerable.Range(0, 2).Select(locationCurve.Curve.GetEndPoint).ToList();
            // Connected when any endpoint pair is closer than TOLERANCE; for example, curves from
            // (0,0,0) to (10,0,0) and from (10,0,0) to (10,5,0) match at (10,0,0).
            return firstPoints.Any(s => secondPoints.Any(x => x.DistanceTo(s) < Constants.TOLERANCE));
        }

        private IList<CurveSet> CreateAllCurveSets(Reference reference, Element elem)
        {
            if (!(elem is RevitLinkInstance))
            {
                return _curveSetFactory.Get(elem);
            }

            var linkInstance = elem as RevitLinkInstance;
            var doc = linkInstance.GetLinkDocument();
            var link = doc.GetElement(reference.LinkedElementId);
            var transform = linkInstance.GetTotalTransform();
            // Sets from a linked element are built in link coordinates and moved by the instance's
            // total transform so distances compare with host picks.
            return _curveSetFactory.Get(link).Select(s => s.CreateTransformed(transform)).ToList();
        }

        private IList<CurveSet> GetCurveSets(Reference reference)
        {
            var reference1 = reference;
            // Linear scan over the cache; a default pair has a null key, which marks no match.
            var pair = _referenceToCurveSetDict.FirstOrDefault(x => AreSame(reference1, x.Key));
            if (pair.Equals(default(KeyValuePair<Reference, IList<CurveSet>>)))
            {
                return null;
            }

            // Only references whose host element is a Toposolid get their contour sets refreshed;
            // others return the cached list as is.
            if (!IsToposolid(pair.Key.ElementId))
            {
                return pair.Value;
            }

            // Toposolid contour sets are rebuilt on every lookup. The cached non-contour sets, and
            // contour sets holding a highlighted curve, are kept; the other cached contour sets are
            // replaced by the fresh ones, and the result is cached.
            var toposolidCurveSet = _curveSetFactory.GetContourCurveSets(_doc.GetElement(pair.Key.ElementId));
            IList<CurveSet> curveSets = pair.Value.Where(x => !x.IsCountours || x.HighlightedCurves.Any(c => c.IsHighlighted)).Concat(toposolidCurveSet).ToList();
            _referenceToCurveSetDict[pair.Key] = curveSets;
            return curveSets;
        }

        private bool AreSame(Reference reference1, Reference reference2)
        {
            if (!reference1.ElementId.Equals(reference2.ElementId))
            {
                return false;
            }

            return reference1.LinkedElementId.Equals(reference2.LinkedElementId);
        }

        public CurveSet GetNearestCurveSet(Reference reference)
        {
            return GetOrCreateCurveSet(reference, _doc.GetElement(reference));
        }

        /// <summary>
        /// Search order is an existing created point, then a highlighted point on a highlighted
        /// curve, and only then a new raised point, so repeated clicks within tolerance reuse one
        /// point.
        /// </summary>
        public ITopoPoint GetPoint(XYZ point)
        {
            var highlightedPoint = GetAlreadyHighlightedPoint(point);
            if (highlightedPoint == null)
            {
                highlightedPoint = GetTopoPointFromCurves(point);
                if (highlightedPoint == null)
                {
                    highlightedPoint = CreateNewPointAddOffsetAndAddToDict(point);
                }
            }

            return highlightedPoint;
        }

        private ITopoPoint GetTopoPointFromCurves(XYZ point)
        {
            return GetPointsFromCurve().FirstOrDefault(x => x.XYZPoint.DistanceTo(point) < Constants.TOLERANCE);
        }

        public void Init(Document doc)
        {
            _doc = doc;
            _referenceToCurveSetDict = new Dictionary<Reference, IList<CurveSet>>();
            _createdTopoPoints = new List<ITopoPoint>();
            _basePointToTopoPoint = new Dictionary<ITopoPoint, XYZ>();
        }

        public void DeleteHighlighted()
        {
            DeleteHighlightedCurves();
            DeleteHighlightedPoints();
        }

        public IList<ITopoPoint> GetTopoPointsFromHighlightedEntities()
        {
            var first = GetPointsFromCurve();
            // Curve points are cloned and free points are recreated through the factory, so the
            // result does not hand out the tracked preview points themselves.
            var points1 = first.Select(s => s.Clone()).ToList();
            var topoPoints = GetTopoPointsFromPoints();
            return MergeEndSortTopoPoints(points1, topoPoints);
        }

        public void ChangeElevationForHighlighted()
        {
            // Curves are refreshed before free points, both using the current view model height.
            ChangeCurvesPreview();
            ChangePointsPreview();
        }

        public bool AreHighlightedAny()
        {
            return GetPointsFromCurve().Any() || GetHighlightedPoints().Any();
        }

        private bool IsToposolid(ElementId keyElementId)
        {
            return _doc.GetElement(keyElementId) is Toposolid;
        }

        private void ChangePointsPreview()
        {
            var points = GetHighlightedPoints();
            // Point moves run inside the points tree editor, which is disposed once all moves are
            // applied.
            using (var treeEditor = _topoManager.GetTopoElement().InitPointsTree())
            {
                foreach (var topoPoint in points)
                {
                    // Points without a recorded base position are skipped because their target
                    // height cannot be computed.
                    if (!_basePointToTopoPoint.ContainsKey(topoPoint))
                    {
                        continue;
                    }

                    // Target is the base plus the current height; with base Z 100, height 5 and
                    // current Z 103, the move passed on is 2 upward.
                    var point = _basePointToTopoPoint[topoPoint] + XYZ.BasisZ * IoCContainer.ViewModelManager.GetSurfaceFromEdgeHeight();
                    topoPoint.ResetPointInTopo(null, point - topoPoint.XYZPoint);
                }
            }
        }

        private IEnumerable<ITopoPoint> GetHighlightedPoints()
        {
            return _createdTopoPoints.Where(x => x.IsHighlighted).ToList();
        }

        private void ChangeCurvesPreview()
        {
            var highlightedCurves = GetHighlightedCurves();
            // Old preview points of every highlighted curve are gathered and deleted in one call
            // before each curve rebuilds its points at the new height.
            var curves = highlightedCurves.SelectMany(s => s.ResetAndGetCurrentTopoPoints()).ToList();
            _topoPointsDeleter.Delete(_doc, curves);
            foreach (var curve in highlightedCurves)
            {
                curve.RecreateNewTopoPointsAndHighlight(IoCContainer.ViewModelManager.GetSurfaceFromEdgeHeight());
            }
        }

        private IList<ITopoPoint> MergeEndSortTopoPoints(IList<ITopoPoint> topoPoints, IList<ITopoPoint> curveTopoPoints)
        {
            // Points are ordered from highest to lowest Z.
            return topoPoints.Concat(curveTopoPoints).OrderByDescending(x => x.XYZPoint.Z).ToList();
        }

        private IList<ITopoPoint> GetTopoPointsFromPoints()
        {
            return _createdTopoPoints.Where(x => x.IsHighlighted)
                .Select(x => _topoPointsFactory.GetTopoPoint(_doc, x.XYZPoint, true)).ToList();
        }

        private IList<ITopoPoint> GetPointsFromCurve()
        {
            return GetHighlightedCurves().SelectMany(s => s.GetTopoPoints).Where(x => x.IsHighlighted).ToList();
        }

        private IList<HighlightedCurve> GetHighlightedCurves()
        {
            // Distinct removes the repeats caused by chained references sharing one curve set
            // list.
            return _referenceToCurveSetDict.SelectMany(s => s.Value).SelectMany(s => s.HighlightedCurves)
                    .Where(x => x.IsHighlighted).Distinct().ToList();
        }


        private void DeleteHighlightedPoints()
        {
            // All created points are deleted, highlighted or not, and both point caches start over
            // empty.
            _topoPointsDeleter.Delete(_doc, _createdTopoPoints);
            _createdTopoPoints = new List<ITopoPoint>();
            _basePointToTopoPoint = new Dictionary<ITopoPoint, XYZ>();
        }

        private void DeleteHighlightedCurves()
        {
            // Curve points are deleted before the main curves, and only curves whose ids still
            // resolve to valid elements are passed to Document.Delete.
            var list = _referenceToCurveSetDict.SelectMany(s => s.Value.SelectMany(x => x.HighlightedCurves)).Where(x=>x.IsHighlighted).Distinct().ToList();
            var points = list.SelectMany(s => s.GetTopoPointsToDelete()).ToList();
            _topoPointsDeleter.Delete(_doc, points);
            
            var curveIds = list.Select(s => s.GetMainCurveId).Where(x => IsValidId(_doc, x)).ToList();
            // Delete is skipped when no valid id remains.
            if(curveIds.Any())
                _doc.Delete(curveIds);
        }

        /// <summary>
        /// False for a null id, the invalid id, an id with no element in the document, or an
        /// element no longer valid.
        /// </summary>
        private bool IsValidId(Document doc, ElementId elementId)
        {
            if (elementId == null)
            {
                return false;
            }

            if (elementId.Equals(ElementId.InvalidElementId))
            {
                return false;
            }

            var elem = doc.GetElement(elementId);
            if (elem == null)
            {
                return false;
            }

            return elem.IsValidObject;
        }

        private ITopoPoint CreateNewPointAddOffsetAndAddToDict(XYZ point)
        {
            // The stored point sits the view model height above the clicked point, while the
            // dictionary keeps the clicked point as its base.
            var newPointLocation = point + XYZ.BasisZ * IoCContainer.ViewModelManager.GetSurfaceFromEdgeHeight();
            var topoPoint = CreateNewPoint(newPointLocation);
            _basePointToTopoPoint.Add(topoPoint, point);
            return topoPoint;
        }

        private ITopoPoint CreateNewPoint(XYZ point)
        {
            var topoPoint = _topoPointsFactory.GetTopoPoint(_doc, point, true);
            _createdTopoPoints.Add(topoPoint);
            return topoPoint;
        }

        private ITopoPoint GetAlreadyHighlightedPoint(XYZ point)
        {
            return _createdTopoPoints.FirstOrDefault(x => x.XYZPoint.DistanceTo(point) < Constants.TOLERANCE);
        }
    }
}
