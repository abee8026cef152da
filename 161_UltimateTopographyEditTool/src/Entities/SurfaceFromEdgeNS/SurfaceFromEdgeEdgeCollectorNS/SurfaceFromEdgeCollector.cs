/*
 * Caches the curve sets built for each picked Revit reference and tracks the topo points created
 * along highlighted curves or at picked points, so they can be raised, exported and deleted
 * together. Init must run before the public methods, because it sets the document and creates the
 * reference cache, the created-points list and the base-position map they read. A pick goes
 * through GetOrCreateCurveSet: a cache lookup by element ids, or else building sets through the
 * factory (moved into host coordinates for linked instances) and storing them under the picked
 * reference or under every chained curve element. ChangeElevationForHighlighted re-applies the
 * current height to highlighted curves and points, and DeleteHighlighted removes their topo points
 * and curve elements.
 */
using System;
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
using XYZ = Autodesk.Revit.DB.XYZ;  

namespace UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeEdgeCollectorNS
{
    internal class SurfaceFromEdgeCollector : ISurfaceFromEdgeCollector
    {
        #region Private Variable Fields

        /// <summary>
        /// Several references can point at one shared list (all curve elements of a chain), so
        /// highlight state set through one key is seen through the others; lookups go through
        /// AreSame, not through key equality.
        /// </summary>
        private Dictionary<Reference, IList<CurveSet>> _referenceToCurveSetDict;

        private ISurfaceFromEdgeCurveSetFactory _curveSetFactory;
        private IFiltersFactory _filtersFactory;
        private ITopoManager _topoManager;
        private ITopoPointsFactory _topoPointsFactory;
        /// <summary>
        /// Points created by GetPoint at individual picks, kept apart from the points owned by
        /// highlighted curves; replaced only by Init and DeleteHighlightedPoints.
        /// </summary>
        private IList<ITopoPoint> _createdTopoPoints;
        private ITopoPointsDeleter _topoPointsDeleter;

        /// <summary>
        /// Set only by Init; every method that resolves elements reads it.
        /// </summary>
        private Document _doc;

        /// <summary>
        /// Keyed by the created point, holding the pick position before the height offset, so
        /// ChangePointsPreview recomputes the raised position from the base instead of stacking
        /// offsets.
        /// </summary>
        private Dictionary<ITopoPoint, XYZ> _basePointToTopoPoint;

        #endregion


        #region Constructor

        public SurfaceFromEdgeCollector(ISurfaceFromEdgeCurveSetFactory curveSetFactory,
            IFiltersFactory filtersFactory,
            ITopoManager topoManager,
            ITopoPointsFactory topoPointsFactory,
            ITopoPointsDeleter topoPointsDeleter)
        {
            _curveSetFactory = curveSetFactory;
            _filtersFactory = filtersFactory;
            _topoPointsDeleter = topoPointsDeleter;
            _topoManager = topoManager;
            _topoPointsFactory = topoPointsFactory;
        }

        #endregion

        #region Interface implementation

        /// <summary>
        /// Picks the curve set nearest the global point, then the curve in that set nearest the
        /// same point; null when no set passes the contour filter.
        /// </summary>
        public HighlightedCurve GetNearestCurve(Reference reference)
        {
            CurveSet curveSet = GetOrCreateCurveSet(reference, _doc.GetElement(reference));

            if (curveSet == null)
                return null;

            return curveSet.GetNearest(reference.GlobalPoint);
        }


        /// <summary>
        /// Метод создает словарь<Reference, CurveSet> по данному референсу, если его нет
        /// </summary>
        private CurveSet GetOrCreateCurveSet(Reference reference, Element elem)
        {
            IList<CurveSet> curveSets = GetCurveSets(reference);

            // GetCurveSets returns null only on a cache miss, so the sets are built and cached
            // just once per element.
            if (curveSets == null)
                curveSets = CreateCurveSets(reference, elem);

            XYZ point = reference.GlobalPoint;
            // With contour sets excluded unless selectable, the set at the smallest distance wins;
            // for example sets at distances 0.4 and 0.1 yield the 0.1 set, and an empty result
            // yields null.
            return curveSets.
                Where(FilterContourIsNeeded).
                OrderBy(x => x.GetMinimalDistance(point)).
                FirstOrDefault();
        }


        private bool FilterContourIsNeeded(CurveSet curveSet)
        {
            // The setting is read on every call, so toggling it changes the next pick without
            // clearing the cache.
            if (IoCContainer.ViewModelManager.SurfaceFromEdgeAreContoursInTopoSelectable())
                return true;

            return curveSet.IsCountours == false;
        }


        private IList<CurveSet> CreateCurveSets(Reference reference, Element elem)
        {
            IList<CurveSet> set = CreateAllCurveSets(reference, elem);

            AddToDictionary(reference, set, elem);

            return set;
        }


        private void AddToDictionary(Reference reference, IList<CurveSet> curveSets, Element elem)
        {
            var isLinked = elem is RevitLinkInstance;

            var revitLinkInstance = elem as RevitLinkInstance;

            // For a link instance the element is looked up in the link document by
            // LinkedElementId; otherwise the host document and ElementId are used.
            var doc = isLinked ? revitLinkInstance.GetLinkDocument() : elem.Document;

            var elementId = isLinked ? reference.LinkedElementId : reference.ElementId;

            // Only elements passing the curve filter are chained; any other element is cached
            // under the picked reference alone.
            bool isLineFilterNeeded = _filtersFactory.CurveElementFilter().PassesFilter(doc.GetElement(elementId));

            if (isLineFilterNeeded)
            {
                var needElements = FindChainedElements(doc.GetElement(elementId)).
                    Select(doc.GetElement).
                    Select(s => new Reference(s));
                // References to chained elements are converted to link references so later picks
                // inside the link compare equal under AreSame.
                if (isLinked)
                    needElements = needElements.
                        Select(s => s.CreateLinkReference(revitLinkInstance));

                foreach (Reference item in needElements ) 
                {
                    // A key already present keeps its earlier list rather than being overwritten.
                    if (_referenceToCurveSetDict.ContainsKey(item) == false)
                        _referenceToCurveSetDict.Add(item, curveSets);
                }
            }
            else
            {
                if (_referenceToCurveSetDict.ContainsKey(reference) == false)
                    _referenceToCurveSetDict.Add(reference, curveSets);
            }
        }

        /// <summary>
        /// Depth-first walk over elements joined at either end of a location curve; the start
        /// element is always in the result, even when it has no location curve.
        /// </summary>
        private IEnumerable<ElementId> FindChainedElements(Element startElement)
        {
            // Создаем стек для хранения элементов, которые еще не обработаны
            Stack<Element> stack = new Stack<Element>();
            stack.Push(startElement);

            // Создаем список для хранения совпадающих элементов
            HashSet<ElementId> chain = new HashSet<ElementId>();

            // Пока стек не пустой
            while (stack.Count > 0)
            {
                // An element can be pushed twice before it is popped; the HashSet keeps its id
                // only once.
                Element element = stack.Pop();

                chain.Add(element.Id);

                if (!(element.Location is LocationCurve locationCurve)) continue;
                // Unbound or closed curves have no free ends to join, so the walk stops at them
                // while they still count in the chain.
                if (locationCurve.Curve.IsBound == false || locationCurve.Curve.IsClosed) continue;

                // Проверяем совпадения с другими элементами
                foreach (Element x in
                    Enumerable.Range(0, 2).SelectMany(x => locationCurve.get_ElementsAtJoin(x).Cast<Element>())
                        .Where(x => chain.Contains(x.Id) == false)
                        .Where(_filtersFactory.CurveElementFilter().PassesFilter)
                        .Where(x => x.Location is LocationCurve)
                        .Where(x => AreConnectedLocationCurves(x.Location as LocationCurve, locationCurve)))
                {
                    stack.Push(x);
                        
                }
            }

            return chain;
        }
        
        /// <summary>
        /// True when any of the four endpoint pairs lies closer than UnitHelper.FromMm; two lines
        /// meeting end to start pass, two lines crossing mid-span do not.
        /// </summary>
        private bool AreConnectedLocationCurves(LocationCurve argLocation, LocationCurve locationCurve)
        {
            var firstPoints = Enumerable.Range(0, 2).Select(argLocation.Curve.GetEndPoint).ToList();
            var secondPoints = Enumerable.Range(0, 2).Select(locationCurve.Curve.GetEndPoint).ToList();

            return firstPoints.Any(s => secondPoints.Any(x => x.DistanceTo(s) < UnitHelper.FromMm));
        }


        private IList<CurveSet> CreateAllCurveSets(Reference reference, Element elem)
        {
            // Host elements go straight to the factory.
            if (elem is RevitLinkInstance == false)
                return _curveSetFactory.Get(elem);
            
            RevitLinkInstance revitLinkInstance = elem as RevitLinkInstance;
            Transform transform = revitLinkInstance.GetTotalTransform();
            var originalElem = revitLinkInstance.GetLinkDocument().GetElement(reference.LinkedElementId);
           
            // Curves built from the element inside the link are in link coordinates, so the
            // instance's total transform moves each set into host coordinates.
            return _curveSetFactory.Get(originalElem).Select(s => s.CreateTransformed(transform)).ToList();
        }

        private IList<CurveSet> GetCurveSets(Reference reference)
        {
            // A linear scan matching ElementId and LinkedElementId, so a newly made Reference for
            // an already cached element still hits; a miss returns the default pair, whose key is
            // null.
            var pair = _referenceToCurveSetDict.FirstOrDefault(x => AreSame(reference, x.Key));
            bool notNeeded = pair.Equals(default(KeyValuePair<Reference, IList<CurveSet>>));
            
            if (notNeeded)
                return null;
            

            // For a Toposolid, cached contour sets are swapped for freshly built ones, so contours
            // follow the current surface while the other curve sets, and contour sets holding a
            // highlighted curve, stay cached ahead of them.
            if (IsToposolid(pair.Key.ElementId) == false)
                return pair.Value;

            var newContourCurves = _curveSetFactory.GetContourCurveSets(_doc.GetElement(pair.Key.ElementId));

            // For example cached [edges, contour A highlighted, contour B] with fresh [C, D]
            // becomes [edges, A, C, D], and that list replaces the entry.
            IList<CurveSet> updatedCurveSets = pair.Value.Where(x => x.IsCountours == false || x.HighlightedCurves.Any(c => c.IsHighlighted)).Concat(newContourCurves).ToList();
            _referenceToCurveSetDict[pair.Key] = updatedCurveSets;

            return updatedCurveSets;
        }

        private bool AreSame(Reference reference1, Reference reference2)
        {
            return reference1.ElementId.Equals(reference2.ElementId) && reference1.LinkedElementId.Equals(reference2.LinkedElementId);
        }

        public CurveSet GetNearestCurveSet(Reference reference)
        {
            return GetOrCreateCurveSet(reference, _doc.GetElement(reference));
        }

        /// <summary>
        /// Reuses a created point within tolerance first, then a highlighted curve point within
        /// tolerance, and only then creates a new raised point.
        /// </summary>
        public ITopoPoint GetPoint(XYZ point)
        {
            ITopoPoint alreadyHighlightedPoint = GetAlreadyHighlightedPoint(point);
            
            if (alreadyHighlightedPoint != null)
                return alreadyHighlightedPoint;

            alreadyHighlightedPoint = GetTopoPointFromCurves(point);

            if (alreadyHighlightedPoint != null) 
                return alreadyHighlightedPoint;

            return CreateNewPointAddOffsetAndAddToDict(point);
        }

        private ITopoPoint GetTopoPointFromCurves(XYZ point)
        {
            return GetPointsFromCurve().FirstOrDefault(x => x.XYZPoint.DistanceTo(point) < UnitHelper.FromMm);
        }

        /// <summary>
        /// Replaces all tracking collections; points created earlier stay in the document but are
        /// no longer tracked.
        /// </summary>
        public void Init(Document doc)
        {
            _doc = doc;
            _referenceToCurveSetDict = new Dictionary<Reference, IList<CurveSet>>();
            _createdTopoPoints = new List<ITopoPoint>();
            _basePointToTopoPoint = new Dictionary<ITopoPoint, XYZ>();
        }


        /// <summary>
        /// Curves are handled before the picked points.
        /// </summary>
        public void DeleteHighlighted()
        {
            DeleteHighlightedCurves();
            DeleteHighlightedPoints();
        }

        public IList<ITopoPoint> GetTopoPointsFromHighlightedEntities()
        {
            // Curve points are cloned and picked points recreated through the factory, so the
            // result holds separate objects from those tracked here.
            var topoPointsFromCurve = GetPointsFromCurve().Select(s => s.Clone()).ToList();
            var topoPointsFromPoints = GetTopoPointsFromPoints();

            // Sorted highest Z first; points at Z 3, 1, 2 come back as 3, 2, 1.
            return MergeEndSortTopoPoints(topoPointsFromCurve, topoPointsFromPoints);
        }

        public void ChangeElevationForHighlighted()
        {
            ChangeCurvesPreview();
            ChangePointsPreview();
        }

        /// <summary>
        /// True when any highlighted curve holds a highlighted point or any picked point is
        /// highlighted.
        /// </summary>
        public bool AreHighlightedAny()
        {
            return GetPointsFromCurve().Any() || GetHighlightedPoints().Any();
        }

        #endregion

        #region Private methods

        private bool IsToposolid(ElementId keyElementId) =>  _doc.GetElement(keyElementId) is Toposolid;

        #region Prepare points

        private void ChangePointsPreview()
        {
            IEnumerable<ITopoPoint> highlightedPointst = GetHighlightedPoints();

            using SlabShapeEditor editor = _topoManager.GetTopoElement().InitPointsTree();

            // The editor from InitPointsTree stays open for the loop and is disposed after it;
            // points without a stored base are skipped.
            foreach (ITopoPoint item in highlightedPointst)
            {
                if (_basePointToTopoPoint.ContainsKey(item) == false)
                    continue;
                var point = _basePointToTopoPoint[item] + XYZ.BasisZ * IoCContainer.ViewModelManager.GetSurfaceFromEdgeHeight();
                // The offset passed is target minus current: base Z 10, height 2 and current Z 11
                // give a target of 12 and a shift of +1.
                item.ResetPointInTopo(null, point - item.XYZPoint);
            }
        }

        #endregion
        private IEnumerable<ITopoPoint> GetHighlightedPoints()
        {
            return _createdTopoPoints.Where(x => x.IsHighlighted).ToList();
        }

        #region Prepare Curves

        private void ChangeCurvesPreview()
        {
            IList<HighlightedCurve> highlightedCurves = GetHighlightedCurves();

            // The old points of all highlighted curves are removed in one delete call before each
            // curve rebuilds its points at the current height.
            List<ITopoPoint> pointsToDelete = highlightedCurves.SelectMany(s => s.ResetAndGetCurrentTopoPoints()).ToList();
            _topoPointsDeleter.Delete(_doc, pointsToDelete);

            foreach (var highlightedCurve in highlightedCurves)
                highlightedCurve.RecreateNewTopoPointsAndHighlight(IoCContainer.ViewModelManager.GetSurfaceFromEdgeHeight());
        }

        private IList<ITopoPoint> MergeEndSortTopoPoints(IList<ITopoPoint> topoPoints, IList<ITopoPoint> curveTopoPoints)
        {
            IEnumerable<ITopoPoint> all = topoPoints.Concat(curveTopoPoints);

            // Ordering is by Z alone; ties keep their concatenation order.
            return all.OrderByDescending(x => x.XYZPoint.Z).ToList();
        }

        private IList<ITopoPoint> GetTopoPointsFromPoints()
        {
            return _createdTopoPoints.Where(x => x.IsHighlighted).Select(CreateHighlightedCopy).ToList();
        }

        private IList<ITopoPoint> GetPointsFromCurve()
        {
            IList<HighlightedCurve> curves = GetHighlightedCurves();

            // Only highlighted points of highlighted curves are returned.
            IEnumerable<ITopoPoint> all = curves.SelectMany(s => s.GetTopoPoints);

            return all.Where(x => x.IsHighlighted).ToList();
        }

        private IList<HighlightedCurve> GetHighlightedCurves()
        {
            IEnumerable<CurveSet> curveSets = _referenceToCurveSetDict.SelectMany(s => s.Value);

            IEnumerable<HighlightedCurve> all = curveSets.SelectMany(s => s.HighlightedCurves);

            // Distinct collapses the repeats that appear when one list is cached under several
            // references.
            return all.Where(x => x.IsHighlighted).Distinct().ToList();
        }
        #endregion

        #region Delete

        private void DeleteHighlightedPoints()
        {
            // Every created point is deleted, highlighted or not, and both collections restart
            // empty.
            _topoPointsDeleter.Delete(_doc, _createdTopoPoints);
            _basePointToTopoPoint = new Dictionary<ITopoPoint, XYZ>();
            _createdTopoPoints = new List<ITopoPoint>();
        }

        private void DeleteHighlightedCurves()
        {
            IEnumerable<HighlightedCurve> all = _referenceToCurveSetDict.SelectMany(s => s.Value.SelectMany(x => x.HighlightedCurves));
            var highlightedCurves = all.Where(x => x.IsHighlighted).Distinct().ToList();

            // Topo points are deleted before the main curve elements.
            var topoPointsToDelete = highlightedCurves.SelectMany(s => s.GetTopoPointsToDelete()).ToList();
            _topoPointsDeleter.Delete(_doc, topoPointsToDelete);

            // Only ids that still resolve to a valid element are passed on, and the call is
            // skipped when none remain.
            var ids = highlightedCurves.Select(s => s.GetMainCurveId).Where(x => IsValidId(_doc, x)).ToList();
            
            if (ids.Any())
                _doc.Delete(ids);
        }

        private bool IsValidId(Document doc, ElementId elementId)
        {
            // Null, the invalid id, an id with no element, or a stale element all give false.
            if (elementId == null)
                return false;

            if (elementId.Equals(ElementId.InvalidElementId))
                return false;

            Element element = doc.GetElement(elementId);

            if (element == null)
                return false;

            return element.IsValidObject;
        }


        #endregion


        private ITopoPoint CreateNewPointAddOffsetAndAddToDict(XYZ point)
        {
            // Pick Z 5 with height 1.5 creates the point at 6.5 and stores 5 as its base.
            XYZ updatedPoint = point + XYZ.BasisZ * IoCContainer.ViewModelManager.GetSurfaceFromEdgeHeight();
            ITopoPoint topoPoint = CreateNewPoint(updatedPoint);
            _basePointToTopoPoint.Add(topoPoint, point);
            return topoPoint;
        }


        private ITopoPoint CreateNewPoint(XYZ point)
        {
            ITopoPoint topoPoint = _topoPointsFactory.GetTopoPoint(_doc, point, true);
            // Tracking the point lets later GetPoint calls reuse it and DeleteHighlightedPoints
            // remove it.
            _createdTopoPoints.Add(topoPoint);
            return topoPoint;
        }


        private ITopoPoint GetAlreadyHighlightedPoint(XYZ point)
        {
            return _createdTopoPoints.FirstOrDefault(x => x.XYZPoint.DistanceTo(point) <  UnitHelper.FromMm);
        }

        #endregion
        #region Private methods
        /// <summary>
        /// Makes a new point at the same position through the factory, with the same flag as
        /// CreateNewPoint.
        /// </summary>
        private ITopoPoint CreateHighlightedCopy(ITopoPoint s) => _topoPointsFactory.GetTopoPoint(_doc, s.XYZPoint, true);
        #endregion
    }
}
