/*
 * Selects the topography points and creases that lie inside a closed polygon drawn in plan view.
 * Get first gathers every point and crease that falls in or crosses the polygon's bounding
 * rectangle, ignoring elevation. It then keeps those whose owning elements carry the mark storage
 * schema and are visible in the active view. Finally it keeps only those whose every topo point
 * passes an even-odd ray test against the polygon's edges. The edges are held in an R-tree so each
 * test checks only edges near its ray.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Storages.MarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceSubAreaAnalyserNS;
using RTree;

namespace UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionPointsGetterNS
{
    class SpecifySurfaceRegionPointsGetter : ISpecifySurfaceRegionPointsGetter
    {
        readonly ITopoPointsCollector _topoPointsCollector;
        readonly IRectangleCreator _rectangleCreator;
        readonly IMarkStorage _markStorage;
        readonly ICreaseManager _creaseManager;
        /// <summary>
        /// Reassigned at the start of every Get call, so the helper methods rely on InitVariables
        /// having run first.
        /// </summary>
        UIDocument _uidoc;
        Document _doc;


        public SpecifySurfaceRegionPointsGetter(
            ITopoPointsCollector topoPointsCollector, 
            IRectangleCreator rectangleCreator,
            IMarkStorage markStorage, 
            ICreaseManager creaseManager)
        {
            _topoPointsCollector = topoPointsCollector;
            _rectangleCreator = rectangleCreator;
            _markStorage = markStorage;
            _creaseManager = creaseManager;
        }


        public IList<IHighlightElement> Get(UIDocument uidoc, IList<XYZ> points)
        {
            InitVariables(uidoc);
            var iniHighlightElements = GetIniHighlightElements(points);
            var visibleTopoElements = GetVisibleTopoElements(iniHighlightElements);
            return GetTopoElementsInside(visibleTopoElements, points);
        }

        private void InitVariables(UIDocument uidoc)
        {
            _uidoc = uidoc;
            _doc = uidoc.Document;
        }

        private IList<IHighlightElement> GetVisibleTopoElements(
            IList<IHighlightElement> iniHighlightElements)
        {
            // Temporary graphic points are set aside here and appended after the visibility
            // filter, so they stay in the result whether or not their owners pass the element
            // checks.
            var markedElems = iniHighlightElements.Where(x => x is TemporaryGraphicTopoPoint).ToList();

            var extensibleStorageFilter = new ExtensibleStorageFilter(_markStorage.Guid);

            // Collects the active view's elements that carry the mark storage schema; their ids
            // decide which highlight elements count as visible.
            var elems = new FilteredElementCollector(_doc, _uidoc.ActiveGraphicalView.Id)
                .WhereElementIsNotElementType()
                .Where(extensibleStorageFilter.PassesFilter)
                .Where(x => IsElementVisible(_uidoc.ActiveGraphicalView, x));


            var elementIds = elems.Select(s => s.Id).ToHashSet();

            return iniHighlightElements
                .Where(x => IsVisible(x, elementIds))
                .ToList()
                .Concat(markedElems)
                .ToList();
        }

        private bool IsVisible(IHighlightElement highlightElement, HashSet<ElementId> elementIds)
        {
            // A point or crease is kept only if every one of its topo points belongs to a visible
            // marked element, so a single hidden owner drops the whole element.
            return highlightElement.GetTopoPoints()
                .All(x => elementIds.Contains(x.GetMainElemId()));
        }


        private bool IsElementVisible(View view, Element element)
        {
            // While the view reveals hidden elements, this returns false for every element, so
            // only the temporary graphic points survive the filter.
            return view.IsInTemporaryViewMode(TemporaryViewMode.RevealHiddenElements) == false &&
                element.IsHidden(view) is false;
        }

        private IList<IHighlightElement> GetTopoElementsInside(
            IList<IHighlightElement> iniTopoPoints,
            IList<XYZ> points)
        {

            var uvLines = CreateUVLines(points);
            var bordersTree = CreateMeshBorderTree(uvLines);
            // An element counts as inside only when all its topo points are inside, so a crease
            // with one end outside the polygon is dropped.
            return iniTopoPoints.Where(x => IsElementInside(x, bordersTree)).ToList();
        }

        private bool IsElementInside(IHighlightElement highlightElement, RTree<UVLine> bordersTree)
        {
            return highlightElement.GetTopoPoints()
                .All(x => IsInside(x, bordersTree));
        }

        private bool IsInside(ITopoPoint topoPoint, RTree<UVLine> bordersTree)
        {
            var p = new Autodesk.Revit.DB.UV(topoPoint.XYZPoint.X, topoPoint.XYZPoint.Y);
            // Dimension 0 of the tree bounds is the U (X) extent, so the ray runs rightwards from
            // the point to just past the rightmost edge.
            var rightBorder = bordersTree.getBounds().get(0)!.Value.max + Geometry.GeometryFunctions.COMPARASION_EPSILON;
            var testLine = new UVLine(p, new UV(rightBorder, p.V));

            // The R-tree narrows the candidates to edges whose rectangles overlap the ray's
            // rectangle, and only real intersections are counted.
            var possibleIntersectedLines = bordersTree.Intersects(_rectangleCreator.GetRectangle(testLine)).ToList();
            var intersectedLinesCount = possibleIntersectedLines.Count(x => x?.Intersect(testLine) is not null);
            // Even-odd rule: a ray from a point inside a square crosses one edge (odd, inside),
            // while a ray from a point left of the square crosses two (even, outside).
            return intersectedLinesCount % 2 == 1;
        }

        private IList<UVLine> CreateUVLines(IList<XYZ> points)
        {
            List<UVLine> result = new();
            List<UV> uvs = points.Select(s => new Autodesk.Revit.DB.UV(s.X, s.Y)).ToList();

            for (int i = 0; i < uvs.Count; i += 1)
            {
                var p1 = uvs[i];

                // The last point wraps to index 0, closing the polygon, so points A, B, C give
                // edges AB, BC and CA.
                var index = i == uvs.Count - 1 ? 0 : i + 1;

                var p2 = uvs[index];

                result.Add(new UVLine(p1, p2));
            }

            return result;
        }

        private IList<IHighlightElement> GetIniHighlightElements(IList<XYZ> points)
        {
            var rectangle = _rectangleCreator.CreateRectangleFromPoints(points);

            // This is only a coarse bounding-box prefilter; the exact polygon test happens later
            // in GetTopoElementsInside.
            var topoPoints = _topoPointsCollector.GetTopoPointsInsideRectangleForgetElevation(rectangle);

            var creases = _creaseManager.GetCreasesIntersectRectangleForgetElevation(rectangle);

            return topoPoints.Cast<IHighlightElement>()
                .Concat(creases)
                .ToList();
        }

        private RTree<UVLine> CreateMeshBorderTree(IList<UVLine> uvLines)
        {
            RTree<UVLine> tree = new();
            foreach (var uvLine in uvLines)
            {
                // Each edge is stored under its bounding rectangle so that IsInside can query only
                // nearby edges.
                tree.Add(_rectangleCreator.GetRectangle(uvLine), uvLine);
            }
            return tree;
        }
    }
}
