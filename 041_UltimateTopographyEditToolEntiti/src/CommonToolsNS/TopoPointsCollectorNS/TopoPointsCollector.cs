/*
 * Keeps an in-memory R-tree of topography points for the active Revit document and answers spatial
 * queries against it: exact lookup, plan-view lookup that ignores elevation, points on lines,
 * points inside a curve boundary, and whether a new point would collide with a stored one. Init
 * must run first to bind the document and create an empty tree. SetElement or ResetFromDocument
 * then rebuilds the tree, either from a topography element or from marked direct shapes plus
 * stored points. Add, Remove, RebasePoints and RemoveAll keep the tree and the document's point
 * elements in step through the factory and the deleter, and SavePointsToStorage writes the tree's
 * coordinates back out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using RTree;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TopoPointsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeEdgeCollectorNS;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.Misc;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;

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
        /// Spatial index read by every query. SetElement, ResetFromDocument and RemoveAll replace
        /// it with a new tree rather than clearing it.
        /// </summary>
        private RTree<ITopoPoint> _rTree;
        private Document _doc;
        /// <summary>
        /// Coordinates captured by the last SetElement call; null until SetElement has run.
        /// </summary>
        private List<XYZ> _initialPoints;

        public TopoPointsCollector(
            IRectangleCreator rectangleCreator,
            IPointsComparer pointsComparer,
            ITopoPointsFactory topoPointsFactory,
            ITopoPointsDeleter topoPointsDeleter,
            ITopoPointsStorage topoPointsStorage,
            ITemporaryPointsStorage temporaryPointsStorage)
        {
            _rectangleCreator = rectangleCreator;
            _topoPointsFactory = topoPointsFactory;
            _pointsComparer = pointsComparer;
            _topoPointsDeleter = topoPointsDeleter;
            _topoPointsStorage = topoPointsStorage;
            _temporaryPointsStorage = temporaryPointsStorage;
        }

        /// <summary>
        /// Must be called before any method that reads _doc or _rTree, since both are null until
        /// then.
        /// </summary>
        public void Init(UIApplication uiApp)
        {
            _doc = uiApp.ActiveUIDocument.Document;
            _rTree = new RTree<ITopoPoint>();
        }

        /// <summary>
        /// A null element gives an empty point list, so the tree and the initial points both end up
        /// empty. createPoints is passed straight to the factory for each point.
        /// </summary>
        public void SetElement(ITopoElement topoElem, bool createPoints = true)
        {
            var topoPoints = CreateTopoPoints(topoElem, createPoints);
            _initialPoints = topoPoints.Select(s => s.XYZPoint).ToList();
            _rTree = CreateRtree(topoPoints);
        }

        public void Add(IList<ITopoPoint> points)
        {
            foreach (var topoPoint in points)
            {
                _rTree.Add(topoPoint.Rectangle, topoPoint);
            }
        }

        /// <summary>
        /// Each point is deleted on its own and any exception is swallowed, so a point that is
        /// missing from the tree does not stop the rest from being removed.
        /// </summary>
        public void Remove(IList<ITopoPoint> points)
        {
            foreach (var topoPoint in points)
            {
                try
                {
                    _rTree.Delete(topoPoint.Rectangle, topoPoint);
                }
                catch (Exception e)
                {
                    // ignored
                }
            }
        }

        private IList<ITopoPoint> CreateTopoPoints(ITopoElement topoElem, bool createPoints)
        {
            if (topoElem == null)
            {
                return new List<ITopoPoint>();
            }

            var points = topoElem.GetPoints();
            return points.Select(s => _topoPointsFactory.GetTopoPoint(topoElem.Document, s, createPoints)).ToList();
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
        /// Candidates come from the single-point rectangle and are then kept only if they lie
        /// strictly within 1e-5 of the point in 3D. The nearest one is returned, or null if none
        /// qualify. For example, a stored point at Z=2.00001 does not match a query at Z=2, because
        /// the distance 1e-5 is not less than 1e-5.
        /// </summary>
        public ITopoPoint GetTopoPointByPoint(XYZ point)
        {
            var rect = _rectangleCreator.CreateRectangleFromPoints(new List<XYZ> {point});
            var foundPoints = _rTree.Intersects(rect).Where(x => x.XYZPoint.DistanceTo(point) < 1e-5).OrderBy(x => x.XYZPoint.DistanceTo(point));
            return foundPoints.FirstOrDefault();
        }

        public IList<ITopoPoint> GetAllPoints()
        {
            // Querying with the tree's own bounds returns every entry.
            return _rTree.Contains(_rTree.getBounds());
        }

        /// <summary>
        /// Results are concatenated per line, so a point lying on two lines of the set appears
        /// twice.
        /// </summary>
        public IList<ITopoPoint> GetPointsOnLineSet(IList<Line> lines)
        {
            return lines.SelectMany(GetPointsLieOnLine).ToList();
        }

        /// <summary>
        /// Returns true only when no stored point overlaps the point's X/Y footprint at any
        /// elevation. When the tree has no bounds, the extension returns null and the point is
        /// rejected.
        /// </summary>
        public bool CanBeAdded(ITopoPoint topoPoint)
        {
            var extendedRect = ExtenetRectangleToBorders(topoPoint.Rectangle);
            if (extendedRect == null)
            {
                return false;
            }
            
            var foundPointsOrEmpty = _rTree.Intersects(extendedRect).Any();

            return foundPointsOrEmpty == false;
        }

        public bool CanBeAdded(XYZ point)
        {
            var rect = _rectangleCreator.CreateRectangleFromPoints(new List<XYZ> {point});
            var extendedRect = ExtenetRectangleToBorders(rect);
            if (extendedRect == null)
            {
                return false;
            }
            
            var foundPointsOrEmpty = _rTree.Intersects(extendedRect).Any();

            return foundPointsOrEmpty == false;
        }

        /// <summary>
        /// The curve is accepted if at least one of its flattened points passes the point check.
        /// </summary>
        public bool CanBeAdded(HighlightedCurve highlightedCurve)
        {
            var selectionResult = new SelectionResult(new List<GeometryObject>() {highlightedCurve.Curve});
            var flatPoints = selectionResult.GetPoints();

            return flatPoints.Any(CanBeAdded);
        }

        /// <summary>
        /// Matches in plan only. Among the points whose rectangles overlap in X/Y, the one with the
        /// smallest horizontal distance wins, and no extra distance threshold is applied.
        /// </summary>
        public ITopoPoint GetTopoPointByPointFlat(XYZ point)
        {
            var rect = _rectangleCreator.CreateRectangleFromPoints(new List<XYZ> {point});
            var extendedRect = ExtenetRectangleToBorders(rect);
            if (extendedRect == null)
            {
                return null;
            }

            var foundPoint = _rTree.Intersects(extendedRect).OrderBy(x => FlatDistance(x.XYZPoint, point)).FirstOrDefault();
            return foundPoint;
        }

        /// <summary>
        /// Z is widened to the tree's full range, so only the X/Y extent of the rectangle limits
        /// the result.
        /// </summary>
        public IList<ITopoPoint> GetTopoPointsInsideRectangleForgetElevation(Rectangle rectangle)
        {
            var newRectangle = ExtenetRectangleToBorders(rectangle);
            return _rTree.Contains(newRectangle);
        }

        /// <summary>
        /// Direct shapes are collected first. The storage read then clears temporary points, and
        /// the stored points come first in the joined list.
        /// </summary>
        public void ResetFromDocument()
        {
            var saved = CollectTopopointsFromDirectShape();
            var fromStorage = CollectTopoPointsFromStorage();
            var joined = fromStorage.Concat(saved).ToList();
            _rTree = CreateRtree(joined);
        }

        /// <summary>
        /// Temporary points are removed before reading storage. The factory is called here without
        /// the createPoints flag.
        /// </summary>
        private IList<ITopoPoint> CollectTopoPointsFromStorage()
        {
            RemoveAllTemporaryPoints();
            var points = _topoPointsStorage.Get(_doc);
            return points.Select(s => _topoPointsFactory.GetTopoPoint(_doc, s)).ToList();
        }

        /// <summary>
        /// Each element carrying the mark schema contributes a point at the coordinate of its first
        /// Point geometry. Shapes without one are skipped. When the factory returns a TopoPoint, it
        /// records the shape's id, which links the point to its document element.
        /// </summary>
        private IList<ITopoPoint> CollectTopopointsFromDirectShape()
        {
            var dirShapes = CollectDirShapesFromDocument();
            var lst = new List<ITopoPoint>();

            foreach (var dirShape in dirShapes)
            {
                var xyzPoint = GetCoordFromDirectShape(dirShape);
                if (xyzPoint == null)
                {
                    continue;
                }

                ITopoPoint topoPoint;
                TopoPoint tpPoint = null;
                topoPoint = _topoPointsFactory.GetTopoPoint(_doc, xyzPoint, true);
                if (dirShape != null)
                {
                    tpPoint = topoPoint as TopoPoint;
                    tpPoint?.SetDirShapeId(dirShape.Id);
                }

                lst.Add(topoPoint);
            }

            return lst;
        }

        /// <summary>
        /// Returns the coordinate of the first Point in the element's geometry, or null when there
        /// is none.
        /// </summary>
        private XYZ GetCoordFromDirectShape(Element dirShape)
        {
            var geom = dirShape.get_Geometry(new Options());
            var geomPoint = geom.FirstOrDefault(x => x is Point) as Point;
            if (geomPoint == null)
            {
                return null;
            }

            return geomPoint.Coord;
        }

        /// <summary>
        /// Works in two stages. First a coarse bounding-rectangle query over the original curves,
        /// then an exact inside test of each candidate flattened to Z=0 against a boundary tree
        /// built from the flattened curves. The dictionary maps the flat keys back to points, so
        /// the candidates must have distinct X/Y positions.
        /// </summary>
        public IList<ITopoPoint> GetTopoPointsInsideArea(IList<Curve> curves)
        {
            var flatCurves = GetFlatCurves(curves);
            var tree = _rectangleCreator.GetTree(flatCurves);
            var rect = _rectangleCreator.GetRectangle(curves);

            var r = _rTree.Intersects(rect).ToList();
            var flatRows = r
                .ToDictionary(s => GeomUtils.SetElevation(s.XYZPoint, 0), s => s);

            return flatRows.Keys.ToList()
                .Where(s => s.IsPointInsideBoundaries(tree))
                .Select(s => flatRows[s]).ToList();
        }

        /// <summary>
        /// Points are gathered before the tree is replaced, so their document elements can still be
        /// deleted afterwards.
        /// </summary>
        public void RemoveAll()
        {
            var points = GetAllPoints();
            _rTree = new RTree<ITopoPoint>();
            DeleteTopoPoints(points);
        }

        /// <summary>
        /// Clears temporary graphics and deletes every marked direct shape from the document,
        /// leaving _rTree unchanged. Revit requires an open transaction for Document.Delete.
        /// </summary>
        public void DeleteAllCurrentPoints()
        {
            var tempGrs = TemporaryGraphicsManager.GetTemporaryGraphicsManager(_doc);
            tempGrs.Clear();

            var dirShapes = CollectDirShapesFromDocument();
            var validElemIds = dirShapes
                .Where(x => x != null && x.IsValidObject)
                .Select(s => s.Id).ToList();
            
            if (validElemIds.Any() == false)
            {
                return;
            }

            _doc.Delete(validElemIds);
        }

        public IList<XYZ> GetInitialPoints()
        {
            return _initialPoints;
        }

        /// <summary>
        /// Creation runs before deletion. Coordinates already present within 1e-5 are reused, and
        /// every existing point the comparer reports as missing from newPoints is then removed. An
        /// empty newPoints therefore deletes every point.
        /// </summary>
        public void RebasePoints(IList<XYZ> newPoints)
        {
            CreateNewPoints(newPoints);
            DeleteOrphanedTopoPoints(newPoints);
        }

        /// <summary>
        /// Persists only coordinates, which CollectTopoPointsFromStorage later turns back into
        /// points.
        /// </summary>
        public void SavePointsToStorage()
        {
            var bounds = _rTree.getBounds();
            var points = _rTree.Contains(bounds);
            var pts = points.Select(s => s.XYZPoint).ToList();
            _topoPointsStorage.Save(_doc, pts);
        }

        private void DeleteOrphanedTopoPoints(IList<XYZ> newPoints)
        {
            var toDelete = GetAllPoints();
            // Maps the coordinates that GetMissed returns back to their topo points.
            var dict = toDelete.ToDictionary(x => x.XYZPoint, x => x);
            var toDeleteXyz = dict.Select(x => x.Key).ToList();
            List<ITopoPoint> pointsToDelete;

            // With no new points the comparer is skipped and every current point is deleted.
            if (newPoints.Count != 0)
            {
                pointsToDelete = _pointsComparer.GetMissed(newPoints, toDeleteXyz, true)
                    .Select(s => dict[s])
                    .ToList();

                if (!pointsToDelete.Any())
                {
                    return;
                }
            }
            else
            {
                pointsToDelete = toDelete.ToList();
            }

            // Points leave the index before the deleter removes their document elements.
            Remove(pointsToDelete);
            _topoPointsDeleter.Delete(_doc, pointsToDelete);
        }

        /// <summary>
        /// Each coordinate is checked against the tree only, not against pointsToAdd, so repeated
        /// coordinates in newPoints each produce a new point. All new points are added to the tree
        /// in one batch at the end.
        /// </summary>
        private void CreateNewPoints(IList<XYZ> newPoints)
        {
            var pointsToAdd = new List<ITopoPoint>();
            foreach (var newPoint in newPoints)
            {
                var present = GetTopoPointByPoint(newPoint);
                if (present != null)
                {
                    continue;
                }

                var addPoint = _topoPointsFactory.GetTopoPoint(_doc, newPoint, true);

                pointsToAdd.Add(addPoint);
            }

            Add(pointsToAdd);
        }

        private void DeleteTopoPoints(IList<ITopoPoint> topoPoints)
        {
            _topoPointsDeleter.Delete(_doc, topoPoints);
        }

        private IList<Curve> GetFlatCurves(IList<Curve> curves)
        {
            // Curves that cannot be flattened come back as null and are dropped.
            return curves.Select(GeomUtils.FlatCurve).Where(x => x != null).ToList();
        }

        private IList<Element> CollectDirShapesFromDocument()
        {
            var filter = new ExtensibleStorageFilter(IoCContainer.MarkStorage.Guid);
            return new FilteredElementCollector(_doc).WherePasses(filter).ToList();
        }

        /// <summary>
        /// Horizontal distance only. For example, (0,0,5) and (3,4,-2) are 5 apart.
        /// </summary>
        private double FlatDistance(XYZ argXyzPoint, XYZ point)
        {
            var fPoint1 = FlatPoint(argXyzPoint);
            var fPoint2 = FlatPoint(point);
            return fPoint1.DistanceTo(fPoint2);
        }

        private XYZ FlatPoint(XYZ point)
        {
            return new XYZ(point.X, point.Y, 0);
        }

        /// <summary>
        /// Keeps the rectangle's X and Y ranges and replaces dimension 2 with the tree's Z range,
        /// so a box at Z 3..3 becomes, for example, Z -10..40 when the stored points span that
        /// range. Returns null when the tree has no bounds.
        /// </summary>
        private Rectangle ExtenetRectangleToBorders(Rectangle rectangle)
        {
            var bounds = _rTree.getBounds();
            if (bounds == null)
            {
                return null;
            }

            return new Rectangle
                (
                    rectangle.get(0).Value.min,
                    rectangle.get(1).Value.min,
                    rectangle.get(0).Value.max,
                    rectangle.get(1).Value.max,
                    bounds.get(2).Value.min,
                    bounds.get(2).Value.max
                );
        }

        /// <summary>
        /// Candidates from the line's rectangle are kept when their projection onto the line lies
        /// within 1e-5 of the point itself.
        /// </summary>
        private IEnumerable<ITopoPoint> GetPointsLieOnLine(Line line)
        {
            var rect = _rectangleCreator.GetRectangle(line);
            var lst = _rTree.Intersects(rect).Where(x => line.Project(x.XYZPoint).XYZPoint.DistanceTo(x.XYZPoint) < 1e-5).ToList();
            return lst;
        }

        /// <summary>
        /// Delegates to the temporary storage. ResetFromDocument also reaches this method through
        /// CollectTopoPointsFromStorage.
        /// </summary>
        public void RemoveAllTemporaryPoints()
        {
            _temporaryPointsStorage.RemoveAll();
        }

        /// <summary>
        /// Delegates the refresh of every temporary point to the temporary storage.
        /// </summary>
        public void UpdatePoints()
        {
            _temporaryPointsStorage.UpdateAll();
        }
    }
}
