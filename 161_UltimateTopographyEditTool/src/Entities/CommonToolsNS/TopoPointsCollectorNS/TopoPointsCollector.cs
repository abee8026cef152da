/*
 * Keeps topography points in an R-tree spatial index and answers queries against it: exact point
 * match, nearest point in plan, points inside a rectangle or a closed area, and points lying on
 * lines. Init must run first to capture the active document and an empty tree. SetElement,
 * ResetFromDocument and RemoveAll replace the whole tree, while Add, Remove and RebasePoints edit
 * it in place. Points come from the factory, built from a topography element, from saved storage,
 * or from direct shapes found through an extensible-storage filter. RebasePoints brings the tree
 * and the document in line with a new coordinate list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using RTree;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TopoPointsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.Misc;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeEdgeCollectorNS;
using UltimateTopographyEditTool.Tools;
using Rectangle = RTree.Rectangle;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS
{
    internal class TopoPointsCollector : ITopoPointsCollector
    {
        private readonly IRectangleCreator _rectangleCreator;
        private readonly IPointsComparer _pointsComparer;
        private readonly ITopoPointsFactory _topoPointsFactory;
        private readonly ITopoPointsDeleter _topoPointsDeleter;
        private readonly ITopoPointsStorage _topoPointsStorage;
        private readonly ITemporaryPointsStorage _temporaryPointsStorage;
        /// <summary>
        /// Each point is indexed under its own Rectangle; several methods swap in a freshly built
        /// tree rather than clearing this one.
        /// </summary>
        private RTree<ITopoPoint> _rTree;
        /// <summary>
        /// Assigned by Init; because of the null-forgiving initializer, any document call made
        /// before Init fails at run time.
        /// </summary>
        private Document _doc = null!;
        /// <summary>
        /// Captured by SetElement and handed back unchanged by GetInitialPoints; it stays null
        /// until SetElement runs.
        /// </summary>
        private List<XYZ> _initialPoints = null!;

        public TopoPointsCollector(
            IRectangleCreator rectangleCreator,
            IPointsComparer pointsComparer, 
            ITopoPointsFactory topoPointsFactory,
            ITopoPointsDeleter topoPointsDeleter,
            ITopoPointsStorage topoPointsStorage,
            ITemporaryPointsStorage temporaryPointsStorage)
        {
            _rectangleCreator = rectangleCreator;
            _pointsComparer = pointsComparer;
            _topoPointsFactory = topoPointsFactory;
            _topoPointsDeleter = topoPointsDeleter;
            _topoPointsStorage = topoPointsStorage;
            _temporaryPointsStorage = temporaryPointsStorage;
        }

        /// <summary>
        /// Any points held from an earlier element are discarded here, so call this before
        /// SetElement or any query.
        /// </summary>
        public void Init(UIApplication uiApp)
        {
            _doc = uiApp.ActiveUIDocument.Document;

            _rTree = new RTree<ITopoPoint>();
        }

        /// <summary>
        /// createPoints is passed to the factory for every point; a null element gives an empty
        /// tree and an empty initial list.
        /// </summary>
        public void SetElement(ITopoElement topoElem, bool createPoints = true)
        {
            var topoPoints = CreateTopoPoints(topoElem, createPoints);

            _initialPoints = topoPoints.Select(s => s.XYZPoint).ToList();

            _rTree = CreateRtree(topoPoints);
        }

        public void Add(IList<ITopoPoint> points)
        {
            foreach (var point in points)
            {
                _rTree.Add(point.Rectangle, point);
            }
        }

        /// <summary>
        /// An exception from the tree's Delete is swallowed per point, so one failing point does
        /// not stop the rest of the list from being processed.
        /// </summary>
        public void Remove(IList<ITopoPoint> points)
        {
            foreach (var point in points)
            {
                try
                {
                    _rTree.Delete(point.Rectangle, point);
                }
                catch (Exception e)
                {
                    // do nothing
                }
            }
        }
        
        private IList<ITopoPoint> CreateTopoPoints(ITopoElement topoElem, bool createPoints)
        {
            return topoElem == null ? new List<ITopoPoint>() 
                : topoElem.GetPoints()
                    .Select(s => _topoPointsFactory.GetTopoPoint(topoElem.Document, s, createPoints))
                    .ToList();
        }

        private RTree<ITopoPoint> CreateRtree(IList<ITopoPoint> topoPoints)
        {
            var rTree = new RTree<ITopoPoint>();

            foreach (var topoPoint in topoPoints)
            {
                rTree.Add(topoPoint.Rectangle, topoPoint);
            }

            return rTree;
        }

        /// <summary>
        /// The candidates from the rectangle query are filtered by true 3D distance under 0.001,
        /// and the closest is returned. For example, a stored point 0.0005 away passes, while one
        /// 0.002 away is rejected even if the rectangle returned it. Null means no match.
        /// </summary>
        public ITopoPoint GetTopoPointByPoint(XYZ point)
        {
            var res = _rTree.Intersects(_rectangleCreator.CreateRectangleFromPoints(new List<XYZ>(){point}))
                .Where(x => x.XYZPoint.DistanceTo(point) < 0.001)
                .OrderBy(x => x.XYZPoint.DistanceTo(point))
                .FirstOrDefault();

            return res;
        }

        /// <summary>
        /// Returns every item by asking for those contained in the tree's own overall bounds.
        /// </summary>
        public IList<ITopoPoint> GetAllPoints()
        {
            return _rTree.Contains(_rTree.getBounds());
        }

        /// <summary>
        /// Results are concatenated per line, so a point lying on two lines, such as a shared
        /// endpoint, appears twice.
        /// </summary>
        public IList<ITopoPoint> GetPointsOnLineSet(IList<Line> lines)
        {
            return lines.SelectMany(GetPointsLieOnLine).ToList();
        }

        /// <summary>
        /// Blocked when any stored point falls in this point's XY footprint at any elevation in the
        /// tree, so a different height alone does not allow it. A tree with null bounds always
        /// allows it.
        /// </summary>
        public bool CanBeAdded(ITopoPoint topoPoint)
        {
            var rectangle = ExtenetRectangleToBorders(topoPoint.Rectangle);

            if (rectangle == null)
                return true;
            
            return !_rTree.Intersects(rectangle).Any();
        }

        public bool CanBeAdded(XYZ point)
        {
            var rectangle = _rectangleCreator.CreateRectangleFromPoints(new List<XYZ>(){point});
            var extenetRectangleToBorders = ExtenetRectangleToBorders(rectangle);

            if (extenetRectangleToBorders == null)
                return true;
            
            return !_rTree.Intersects(extenetRectangleToBorders).Any();
        }

        /// <summary>
        /// The curve is turned into points through SelectionResult, and a single addable point is
        /// enough to return true.
        /// </summary>
        public bool CanBeAdded(HighlightedCurve highlightedCurve)
        {
            return new SelectionResult(new List<GeometryObject>() {highlightedCurve.Curve},
                ModifyAction.Added, 0, savePointsToHistory: false).GetPoints().Any(CanBeAdded);
        }

        /// <summary>
        /// Candidates come from the point's footprint stretched to the tree's full height, and the
        /// one nearest in plan wins. Null bounds or no intersecting candidate give null.
        /// </summary>
        public ITopoPoint GetTopoPointByPointFlat(XYZ point)
        {
            var rectangle = _rectangleCreator.CreateRectangleFromPoints(new List<XYZ>(){point});
            var extenetRectangleToBorders = ExtenetRectangleToBorders(rectangle);

            if (extenetRectangleToBorders == null)
                return null;

            var res = _rTree.Intersects(extenetRectangleToBorders)
                .OrderBy(x => FlatDistance(x.XYZPoint, point))
                .FirstOrDefault();

            return res;
        }

        /// <summary>
        /// Elevation is ignored by stretching the rectangle's Z range to the tree's full height
        /// before the containment query.
        /// </summary>
        public IList<ITopoPoint> GetTopoPointsInsideRectangleForgetElevation(Rectangle rectangle)
        {
            var extenetRectangleToBorders = ExtenetRectangleToBorders(rectangle);
            return _rTree.Contains(extenetRectangleToBorders);
        }

        /// <summary>
        /// Storage points come first in the rebuilt list, followed by those read from marked direct
        /// shapes. Reading storage also clears the temporary points.
        /// </summary>
        public void ResetFromDocument()
        {
            var topoPointsInDocument = CollectTopopointsFromDirectShape();

            var res = CollectTopoPointsFromStorage().Concat(topoPointsInDocument).ToList();

            _rTree = CreateRtree(res);
        }

        private IList<ITopoPoint> CollectTopoPointsFromStorage()
        {
            RemoveAllTemporaryPoints();
            // Stored coordinates are built with createPoints set to true.
            return _topoPointsStorage.Get(_doc).Select(s => _topoPointsFactory.GetTopoPoint(_doc, s, true)).ToList();
        }

        /// <summary>
        /// Shapes whose geometry has no Point are skipped. The factory gets createPoints false
        /// because the shape already exists in the document, and the shape's id is attached
        /// whenever the result is a concrete TopoPoint.
        /// </summary>
        private IList<ITopoPoint> CollectTopopointsFromDirectShape()
        {
            var dirShapes = CollectDirShapesFromDocument();
            var topoPoints = new List<ITopoPoint>();

            foreach (var dirShape in dirShapes)
            {
                var coord = GetCoordFromDirectShape(dirShape);

                if (coord == null)
                    continue;

                var topoPoint = _topoPointsFactory.GetTopoPoint(_doc, coord, false);

                if (topoPoint is TopoPoint tp)
                    tp.SetDirShapeId(dirShape.Id);

                topoPoints.Add(topoPoint);
            }

            return topoPoints;
        }

        private XYZ GetCoordFromDirectShape(Element dirShape)
        {
            // The first Point in the element's geometry gives the coordinate; null is returned
            // when there is none.
            var geomElem = dirShape.get_Geometry(new Options());

            var point = geomElem.FirstOrDefault(x => x is Point) as Point;

            if (point == null)
                return null;

            return point.Coord;
        }

        /// <summary>
        /// A coarse query with the curves' bounding rectangle finds the candidates. Each candidate
        /// is then flattened to elevation 0 and tested against the flattened boundary, and the
        /// dictionary maps the flattened key back to the original point.
        /// </summary>
        public IList<ITopoPoint> GetTopoPointsInsideArea(IList<Curve> curves)
        {
            var flatCurves = GetFlatCurves(curves);
            var rect = _rectangleCreator.GetRectangle(curves);
            var tree = _rectangleCreator.GetTree(flatCurves);
            var topoPoints = _rTree.Intersects(rect).ToList();
            var dict = topoPoints.ToDictionary(s => GeomUtils.SetElevation(s.XYZPoint, 0), s => s);

            return dict.Select(s => s.Key).ToList().Where(s => GeomUtils.IsPointInsideBoundaries(s, tree))
                .Select(s => dict[s]).ToList();
        }

        /// <summary>
        /// Every point is passed to the deleter, and the tree is then replaced with an empty one.
        /// </summary>
        public void RemoveAll()
        {
            IList<ITopoPoint> topoPoints = GetAllPoints();
            DeleteTopoPoints(topoPoints);
            _rTree = new RTree<ITopoPoint>();
        }

        /// <summary>
        /// Clears temporary graphics and deletes every still-valid marked direct shape; the tree
        /// itself is left unchanged.
        /// </summary>
        public void DeleteAllCurrentPoints()
        {
            TemporaryGraphicsManager.GetTemporaryGraphicsManager(_doc).Clear();
            var dirShapes = CollectDirShapesFromDocument();
            var ids = dirShapes.Where(x => x?.IsValidObject ?? false).Select(s => s.Id).ToList();

            if (!ids.Any()) return;
            
            _doc.Delete(ids);
        }

        public IList<XYZ> GetInitialPoints()
        {
            return _initialPoints;
        }

        /// <summary>
        /// The order matters. New coordinates that have no point within 0.001 are created first,
        /// then tree points the comparer reports as missed are removed. For example, with the tree
        /// holding A and B and new points B and C, C is created and A is deleted.
        /// </summary>
        public void RebasePoints(IList<XYZ> newPoints)
        {
            CreateNewPoints(newPoints);
            DeleteOrphanedTopoPoints(newPoints);
        }

        public void SavePointsToStorage()
        {
            // Saves the coordinates of all points currently in the tree, in the order the
            // containment query yields them.
            var rect = _rTree.getBounds();
            var topoPoints = _rTree.Contains(rect);
            var xyzPoints = topoPoints.Select(s => s.XYZPoint).ToList();

            _topoPointsStorage.Save(_doc, xyzPoints);
        }

        private void DeleteOrphanedTopoPoints(IList<XYZ> newPoints)
        {
           var pointsToDelete = new List<ITopoPoint>();
           var oldPointsAsTopopoints =  GetAllPoints();
           var dict = oldPointsAsTopopoints.ToDictionary(x => x.XYZPoint, x => x);
           var oldPointsAsxyz = dict.Select(s => s.Key).ToList();

            // The comparer runs at a tolerance of 0.000001; each coordinate it reports is mapped
            // back through the dictionary to its topo point.
            foreach (var point in _pointsComparer.GetMissed(newPoints, oldPointsAsxyz, false, 0.000001))
                pointsToDelete.Add(dict[point]);

            // Entries leave the tree before their document elements are deleted.
            Remove(pointsToDelete);
            _topoPointsDeleter.Delete(_doc, pointsToDelete);
        }

        private void CreateNewPoints(IList<XYZ> newPoints)
        {
            var topoPoints = new List<ITopoPoint>();

            foreach (var point in newPoints)
            {
                // Reusing the exact-match lookup keeps a coordinate already held within 0.001 from
                // being created twice.
                if (GetTopoPointByPoint(point) == null)
                {
                    var topoPoint = _topoPointsFactory.GetTopoPoint(_doc, point, true);
                    topoPoints.Add(topoPoint);
                }
               
            }

            Add(topoPoints);
        }

        private void DeleteTopoPoints(IList<ITopoPoint> topoPoints)
        {
            _topoPointsDeleter.Delete(_doc, topoPoints);
        }

        private IList<Curve> GetFlatCurves(IList<Curve> curves)
        {
            // Curves that FlatCurve turns into null are dropped before the boundary tree is built.
            return curves.Select(UltimateTopographyEditTool.Tools.GeomUtils.FlatCurve).Where(x => x != null).ToList();
        }

        private IList<Element> CollectDirShapesFromDocument()
        {
            // Matches elements that carry the schema with MarkStorage's Guid; these are the point
            // marker shapes.
            var filter = new ExtensibleStorageFilter(UltimateTopographyEditTool.IoC.IoCContainer.MarkStorage.Guid);
            return new FilteredElementCollector(_doc).WherePasses(filter).ToList();
        }

        private double FlatDistance(XYZ argXyzPoint, XYZ point)
        { 
            return FlatPoint(argXyzPoint).DistanceTo(FlatPoint(point));
        }

        private XYZ FlatPoint(XYZ point)
        {
            return new XYZ(point.X, point.Y, 0);
        }

        /// <summary>
        /// Keeps the rectangle's X and Y extents but takes its Z range from the tree's bounds, so
        /// later queries ignore elevation. For example, x 1..2 and y 3..4 with tree z 0..50 gives
        /// the box 1..2, 3..4, 0..50. Null bounds return null.
        /// </summary>
        private Rectangle ExtenetRectangleToBorders(Rectangle rectangle)
        {
            var bounds = _rTree.getBounds();

            if (bounds == null) return null;
            
            return new Rectangle(
                rectangle.get(0).Value.min, 
                rectangle.get(1).Value.min,
                rectangle.get(0).Value.max, 
                rectangle.get(1).Value.max,
                bounds.get(2).Value.min,
                bounds.get(2).Value.max);
        }

        private IEnumerable<ITopoPoint> GetPointsLieOnLine(Line line)
        {
            // The rectangle query narrows the candidates, and a point counts as on the line when
            // its projection onto the line lies less than 0.001 away.
            var rectangle = _rectangleCreator.GetRectangle(line);

            return _rTree.Intersects(rectangle)
                .Where(x => line.Project(x.XYZPoint).XYZPoint.DistanceTo(x.XYZPoint) < 0.001)
                .ToList();
        }

        public void RemoveAllTemporaryPoints()
        {
            _temporaryPointsStorage.RemoveAll();
        }
        
        public void UpdatePoints()
        {
            _temporaryPointsStorage.UpdateAll();
        }
        

    }
}
