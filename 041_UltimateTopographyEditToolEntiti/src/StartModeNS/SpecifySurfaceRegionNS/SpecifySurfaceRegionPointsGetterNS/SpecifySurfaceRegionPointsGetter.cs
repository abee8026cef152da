/*
 * Selects the topography points and creases that lie inside a user-drawn polygon, judged in plan
 * with elevation ignored. Get first gathers candidates inside the polygon's bounding rectangle,
 * then drops those not visible in the active view, then keeps only those whose every point passes
 * an even-odd ray test. The ray test uses an R-tree of the polygon's edges. The document and view
 * are stored in fields by InitVariables at the start of each Get call, and the helpers read them,
 * so that step must come first.
 */
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Visual;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Storages.MarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceSubAreaAnalyserNS;
using RTree;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;

namespace UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionPointsGetterNS
{
    internal class SpecifySurfaceRegionPointsGetter : ISpecifySurfaceRegionPointsGetter
    {
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly IRectangleCreator _rectangleCreator;
        private readonly IMarkStorage _markStorage;
        private readonly ICreaseManager _creaseManager;
        private UIDocument _uidoc;
        private Document _doc;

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
            // The candidate list holds topo points from the rectangle query followed by creases
            // that intersect the rectangle.
            var iniHighlightElements = GetIniHighlightElements(points);
                
            var visibleTopoElements = GetVisibleTopoElements(iniHighlightElements);
            return GetTopoElementsInside(visibleTopoElements, points);
        }

        private void InitVariables(UIDocument uidoc)
        {
            _uidoc = uidoc;
            _doc = uidoc.Document;
        }
        
        private IList<IHighlightElement> GetVisibleTopoElements(IList<IHighlightElement> iniHighlightElements)
        {
            // Temporary graphic points are set aside here and appended after the visibility
            // filter, so they are kept even when their main element fails that filter.
            var tempTopoPoints = iniHighlightElements
                .Where(x => x is TemporaryGraphicTopoPoint).ToList();

            var filter = new ExtensibleStorageFilter(_markStorage.Guid);
            
            // The collector is scoped to the active view and keeps only elements that carry an
            // entity of the mark storage schema. Hidden elements count as visible only while the
            // view is in reveal-hidden mode.
            var elements = new FilteredElementCollector(_doc, _uidoc.ActiveGraphicalView.Id)
                .WhereElementIsNotElementType()
                .Where(filter.PassesFilter)
                .Where(x => IsElementVisible(_uidoc.ActiveGraphicalView, x)); ;

            var elementIds = elements.Select(s => s.Id).ToHashSet();

            return iniHighlightElements.Where(x => IsVisible(x, elementIds)).ToList()
                .Concat(tempTopoPoints)
                .ToList();
        }

        private bool IsVisible(IHighlightElement highlightElement, HashSet<ElementId> elementIds)
        {
            // A highlight element passes only if every one of its topo points belongs to a
            // collected element; an element with no topo points passes because All is true on an
            // empty sequence.
            return highlightElement.GetTopoPoints().All(x => elementIds.Contains(x.GetMainElemId()));
        }

        private bool IsElementVisible(View view, Element element) =>
            view.IsInTemporaryViewMode(TemporaryViewMode.RevealHiddenElements)
            || !element.IsHidden(view);

        private IList<IHighlightElement> GetTopoElementsInside(
            IList<IHighlightElement> iniTopoPoints, IList<XYZ> points)
        {
            var uvLines = CreateUVLines(points);
            var bordersTree = CreateMeshBorderTree(uvLines);

            return iniTopoPoints.Where(x => IsElementInside(x, bordersTree)).ToList();
        }

        private bool IsElementInside( 
            IHighlightElement highlightElement, RTree<UVLine> bordersTree)
        {
            return highlightElement.GetTopoPoints().All(x => IsInside(x, bordersTree));
        }

        private bool IsInside(ITopoPoint topoPoint, RTree<UVLine> bordersTree)
        {
            // Only X and Y are used, so elevation never affects the inside test.
            var pointUv = new UV(topoPoint.XYZPoint.X, topoPoint.XYZPoint.Y);
            // Dimension 0 of the tree bounds is X, so the test ray runs right from the point to 10
            // units beyond the rightmost edge and cannot stop short of any edge.
            var boundMax = bordersTree.getBounds().get(0).Value.max;
            var testPointX = boundMax + 10;
            var testLine = new UVLine(pointUv, new UV((double)testPointX, pointUv.V));

            // The ray's rectangle narrows the tree query to nearby edges, and the exact line
            // intersection below then filters those candidates.
            var rectangle = _rectangleCreator.GetRectangle(testLine);
            
            // Even-odd rule: for a square, a point at its centre crosses only the right edge,
            // giving 1, which is odd and so inside. A point left of the square crosses both the
            // left and right edges, giving 2, which is even and so outside.
            return ((bordersTree.Intersects(rectangle)
                .ToList()
                .Where(x => x?.Intersect(testLine) != null).ToList()
                .Count) % 2) == 1;
        }

        private IList<UVLine> CreateUVLines(IList<XYZ> points)
        {
            var result = new List<UVLine>();
            var uvPoints = points.Select(s => new UV(s.X, s.Y)).ToList();
            for (var i = 0; i < uvPoints.Count; i++)
            {
                var v1 = uvPoints[i];
                // The last point wraps to index 0 to close the polygon; for points A, B, C the
                // edges are AB, BC and CA.
                var i2 = i == uvPoints.Count - 1
                    ? 0
                    : i + 1;
                var v2 = uvPoints[i2];

                result.Add(new UVLine(v1, v2));
            }

            return result;
        }

        private IList<IHighlightElement> GetIniHighlightElements(IList<XYZ> points)
        {
            // The bounding rectangle of the polygon points is only a coarse prefilter; exact
            // containment is decided later by IsInside.
            var rectangle = _rectangleCreator.CreateRectangleFromPoints(points);
            
            var creases = _creaseManager.GetCreasesIntersectRectangleForgetElevation(rectangle);
            
            var iniTopoPoints = _topoPointsCollector
                .GetTopoPointsInsideRectangleForgetElevation(rectangle);

            return iniTopoPoints.Cast<IHighlightElement>()
                .Concat(creases)
                .ToList();
        }

        private RTree<UVLine> CreateMeshBorderTree(IList<UVLine> uvLines)
        {
            var tree = new RTree<UVLine>();

            foreach (var line in uvLines)
            {
                // Each edge is indexed by its rectangle so that IsInside can query only the edges
                // near a ray.
                var rectangle = _rectangleCreator.GetRectangle(line);
                tree.Add(rectangle, line);
            }

            return tree;
        }
    }
}
