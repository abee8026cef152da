/*
 * Adds vertices to an editable topography surface wherever its flattened edges cross the flattened
 * edges of an initial surface, giving each new vertex the initial surface's height at that spot.
 * AddPointsOnIntersection sets _doc, builds a temporary 3D view and a ray intersector aimed only
 * at the initial surface, then StartMainLoop repeats three steps: find crossings, lift them by an
 * upward ray, rebuild the surface. The loop ends when the comparer accepts the rebuilt surface or
 * the pass cap is reached, and then the temporary view is deleted. Each pass deletes the previous
 * surface element and creates a new one.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using InsertCivilData.Common;
using ShapeByTopography.Entitites.CurveIntersectorNS; // the civil tool's CurveIntersector is 124's (the same IntersectEnv)
using InsertCivilData.Entities.InterfaceManagerNS;
using InsertCivilData.Entities.MainRevitEntitiesNS;
using InsertCivilData.Entities.RectangleCreatorNS;
using InsertCivilData.Entities.RTreeXYZComparerNS;
using InsertCivilData.Entities.TopoBordersDefinerNS;
using InsertCivilData.Entities.TopographyComparerNS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InsertCivilData.Entities.TopoExploderNS.TopoBordersModifierNS
{
    class TopoBordersModifier : ITopoBordersModifier
    {
        /// <summary>
        /// Sample offsets are tried in this order: the point itself, then one Offset step along +X,
        /// -X, +Y and -Y; the first offset whose ray hits the surface supplies the height.
        /// </summary>
        IList<XYZ> _basis = new List<XYZ> { XYZ.Zero, XYZ.BasisX, XYZ.BasisX.Negate(), XYZ.BasisY, XYZ.BasisY.Negate() };
        readonly ITopoBordersAnalyser _topoBordersAnalyser;
        readonly ITopographyComparer _topographyComparer;
        readonly IMainRevitEntities _mainRevitEntities;
        readonly IRectangleCreator _rectangleCreator;
        readonly InterfaceManager _interfaceManager;
        readonly IRTreeXYZComparer _rTreeXyzComparer;
        /// <summary>
        /// _doc and _view3D are set by InitVariables and CreateIntersector and used by every later
        /// document change, so both must be set before the loop runs.
        /// </summary>
        Document _doc;
        View3D _view3D;
        /// <summary>
        /// Holds the result of the comparer's Init; when false, CheckByComparer always rejects and
        /// the loop can only end at the pass cap.
        /// </summary>
        bool _isComparerValid;
        int _counter;
        const double Offset = 0.001;
        /// <summary>
        /// The check sits at the top of the loop, so the counter reaches this value on the tenth
        /// entry and at most nine rebuilds run.
        /// </summary>
        const int LoopLimitNumber = 10;
        public TopoBordersModifier(IRectangleCreator rectangleCreator, InterfaceManager interfaceManager, IRTreeXYZComparer rTreeXyzComparer, ITopoBordersAnalyser topoBordersAnalyser,
            ITopographyComparer topographyComparer, IMainRevitEntities mainRevitEntities)
        {
            _rectangleCreator = rectangleCreator;
            _interfaceManager = interfaceManager;
            _rTreeXyzComparer = rTreeXyzComparer;
            _topoBordersAnalyser = topoBordersAnalyser;
            _topographyComparer = topographyComparer;
            _mainRevitEntities = mainRevitEntities;
        }

        public TopographySurface AddPointsOnIntersection(TopographySurface editableTopo, TopographySurface iniTopo)
        {
            // Must come first because Create3DView reads _doc.
            InitVariables(editableTopo);
            var intersector = CreateIntersector(iniTopo);
            // Each ray starts one unit below the editable surface's bounding-box minimum and
            // travels upward.
            var minElevation = GetMinElevationFromTopo(editableTopo) - 1;
            _isComparerValid = _topographyComparer.Init(_mainRevitEntities.UIApp, iniTopo);
            
            var finTopo = StartMainLoop(editableTopo, iniTopo, intersector, minElevation);
            DeleteIntersectorView();
            _topographyComparer.Finish();
            return finTopo;
        }

        private TopographySurface StartMainLoop(TopographySurface editableTopo, TopographySurface iniTopo, ReferenceIntersector intersector, double minElevation)
        {
            // The initial surface's edges are indexed once; only the editable surface's edges are
            // read again on each pass.
            var rTree = CreateRtree(iniTopo);
            _counter = 0;
            while (true)
            {
                _counter++;
                if (_counter == LoopLimitNumber)
                {
                    // Returns the latest rebuilt surface, not the caller's element, which was
                    // already deleted on the first pass.
                    return editableTopo;
                }
                var flatPoints = GetFlatPoints(editableTopo, rTree);
                var pointsWithElevation = FindPointsElevation(flatPoints, intersector, minElevation);
                // Even when no crossing is found, the surface is still deleted and recreated from
                // its own points.
                var newTopo = CreateNewTopo(editableTopo, pointsWithElevation);
                if (CheckByComparer(newTopo))
                {
                    return newTopo;
                }

                editableTopo = newTopo;
            }
        }
        
        private bool CheckByComparer(TopographySurface finTopo)
        {
            if (!_isComparerValid)
            {
                return false;
            }

            return _topographyComparer.Compare(finTopo);
        }

        private void DeleteIntersectorView()
        {
            _doc.Delete(_view3D.Id);
        }

        private RTree.RTree<Line> CreateRtree(TopographySurface iniTopo)
        {
            var firstBorders = GetTopoFlatBorders(iniTopo);
            var rTree = InitRtree(firstBorders);
            return rTree;
        }
        
        void InitVariables(TopographySurface editableTopo)
        {
            _doc = editableTopo.Document;
        }

        private IList<XYZ> GetFlatPoints(TopographySurface editableTopo, RTree.RTree<Line> rTree)
        {
            var borders = GetTopoFlatBorders(editableTopo);
            var intersectionPoints = GetIntersectionPoints(rTree, borders);
            return intersectionPoints;
        }

        private IList<XYZ> GetIntersectionPoints(RTree.RTree<Line> rTree, IList<Line> borders)
        {
            List<XYZ> points = new List<XYZ>();
            foreach (var border in borders)
            {
                // The R-tree query only narrows the candidates by rectangle overlap;
                // IntersectLines does the exact test and drops misses, so a border that touches no
                // stored edge adds nothing.
                var rectangle = _rectangleCreator.GetRectangleFromCurve(border, 0.01);
                var intersectionPoints = rTree.Intersects(rectangle).ToList().Select(s => IntersectLines(border, s)).Where(x => x != null).ToList();
                points.AddRange(intersectionPoints);
            }
            // A crossing found from two adjoining borders collapses to one point within this
            // tolerance.
            return _rTreeXyzComparer.InitialiseAndDistinct(points, 0.004921259842519685, true);
        }

        /// <summary>
        /// Returns only crossings that lie inside both segments: a point within 1e-05 of either
        /// line's flattened end point is rejected, so the two surfaces' shared vertices are never
        /// added again.
        /// </summary>
        private XYZ IntersectLines(Line line1, Line line2)
        {
            var interPoint = global::ShapeByTopography.Entitites.CurveIntersectorNS.CurveIntersector.IntersectEnv(line1, line2).FirstOrDefault();
            if (interPoint == null)
            {
                return null;
            }

            if (IsEndPoint(line1, interPoint))
            {
                return null;
            }

            if (IsEndPoint(line2, interPoint))
            {
                return null;
            }

            return interPoint;
        }

        private bool IsEndPoint(Line line1, XYZ interPoint)
        {
            var endPoints = Enumerable.Range(0, 2).Select(line1.GetEndPoint).Select(FlatPoint).ToList();
            return endPoints.Any(x => x.DistanceTo(interPoint) < 1e-05);
        }

        private RTree.RTree<Line> InitRtree(IList<Line> firstBorders)
        {
            RTree.RTree<Line> rTree = new RTree.RTree<Line>();
            foreach (var border in firstBorders)
            {
                var rectangle = _rectangleCreator.GetRectangleFromCurve(border, 0.01);
                rTree.Add(rectangle, border);
            }
            return rTree;
        }

        private IList<Line> GetTopoFlatBorders(TopographySurface topo)
        {
            // Edges are flattened to Z = 0 so that crossings are found in plan; FlatLine drops
            // edges that collapse, so the list can be shorter than the analyser's.
            var borders = _topoBordersAnalyser.GetAllLines(topo).Select(FlatLine).Where(x => x != null).ToList();
            return borders;
        }

        private Line FlatLine(Line line)
        {
            // An edge shorter than Data.ShortCurveTolerance once flattened, such as a
            // near-vertical one, returns null instead of reaching Line.CreateBound, which rejects
            // too-short lines.
            var endPoints = Enumerable.Range(0, 2).Select(line.GetEndPoint).Select(FlatPoint).ToList();
            if (endPoints[0].DistanceTo(endPoints[1]) < Data.ShortCurveTolerance)
            {
                return null;
            }
            return Line.CreateBound(endPoints[0], endPoints[1]);
        }
        private XYZ FlatPoint(XYZ point)
        {
            return new XYZ(point.X, point.Y, 0);
        }

        private IList<XYZ> FindPointsElevation(IList<XYZ> flatPoints, ReferenceIntersector intersector, double minElevation)
        {
            // Points that no sample ray can lift are dropped, and the rest are made distinct
            // again.
            var pointsWithElevation = flatPoints.Select(s => ElevateOnTopoWithOffset(s, intersector, minElevation)).Where(x => x != null).ToList();
            return _rTreeXyzComparer.InitialiseAndDistinct(pointsWithElevation, 0.004921259842519685, true);
        }

        private XYZ ElevateOnTopoWithOffset(XYZ point, ReferenceIntersector intersector, double minElevation)
        {
            // Example: for a point at (10, 5, 0) the rays start at (10, 5, minElevation), then
            // (10.001, 5, minElevation), then (9.999, 5, minElevation), and so on; the height
            // comes from the first hit, while the returned point keeps the unshifted X and Y.
            var elevation = _basis.Select(s => point + s * Offset).Select(s => OffsetOnTopo(s, intersector, minElevation)).FirstOrDefault(x=>x!=null);
            if (elevation == null)
            {
                return null;
            }
            return new XYZ(point.X, point.Y, (double)elevation);
        }

        private double? OffsetOnTopo(XYZ point, ReferenceIntersector intersector, double minElevation)
        {
            var start = new XYZ(point.X, point.Y, minElevation);
            // FindNearest casts along +Z from start and returns the closest face hit on the target
            // element; each null-conditional turns a miss into a null height.
            var interPoint = intersector.FindNearest(start, XYZ.BasisZ)?.GetReference()?.GlobalPoint;
            return interPoint?.Z;
        }
        

        private ReferenceIntersector CreateIntersector(TopographySurface topographySurface)
        {
            _view3D = Create3DView();
            // The intersector only sees elements that are visible in its view, so all categories
            // are switched on first.
            _interfaceManager.TurnOnAllCategories(_view3D);
            // Limiting the intersector to this one element id keeps other model elements from
            // blocking or answering the ray.
            return new ReferenceIntersector(topographySurface.Id, FindReferenceTarget.Face, _view3D);
        }

        
        private View3D Create3DView()
        {
            var type3D = new FilteredElementCollector(_doc)
                .OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>()
                .FirstOrDefault(x => x.ViewFamily.Equals(ViewFamily.ThreeDimensional))?.Id;
            return View3D.CreateIsometric(_doc, type3D);
        }
        
        private double GetMinElevationFromTopo(TopographySurface topographySurface)
        {
            return topographySurface.get_BoundingBox(null).Min.Z;
        }

        private TopographySurface CreateNewTopo(TopographySurface editableTopo, IList<XYZ> pointsWithElevation)
        {
            // Old and new points are merged and de-duplicated within the shared tolerance, and the
            // old element is deleted before the replacement is created with a new id.
            var points = editableTopo.GetPoints().Concat(pointsWithElevation).ToList();
            var fixedPoints = DistinctPoints(points);
            _doc.Delete(editableTopo.Id);
            var topo = TopographySurface.Create(_doc, fixedPoints);
            // Regenerate makes the new surface's geometry current before the next pass reads its
            // edges and the comparer inspects it.
            _doc.Regenerate();
            return topo;
        }

        private IList<XYZ> DistinctPoints(List<XYZ> points)
        {
            return _rTreeXyzComparer.InitialiseAndDistinct(points, 0.004921259842519685, true);
        }
    }
}
