/*
 * Extends a copy of the sketch loop held by the sketch manager toward every given point that lies
 * outside it. For each outside point it builds a tree from the loop's curves and finds which
 * sketch points are visible from the point. It then turns those into visible contours, trims them
 * to the maximum distance and passes them to the contour uniter. SetSketchManager must be called
 * before Extend, because Extend reads the loop through _sketchManager.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using Document = Autodesk.Revit.DB.Document;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS.SketchManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.VisibleRegionFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisibleContoursCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.VisibleContourUniterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidBoundariesExtenderNS
{
    internal class SketchToposolidBoundaryExtender : IToposolidBoundariesExtender
    {
        /// <summary>
        /// Not readonly and not set by the constructor; it is supplied later through
        /// SetSketchManager.
        /// </summary>
        private ISketchManager _sketchManager;
        private readonly IRectangleCreator _rectangleCreator;
        private readonly IVisiblePointsDefiner _visiblePointsDefiner;
        private readonly IVisibleContoursDefiner _visibleContoursDefiner;
        private readonly IVisibleContourUniter _visibleContourUniter;

        /// <summary>
        /// Set by Extend through Initialise and read by ExtendSketch for the visible-point and
        /// uniting calls.
        /// </summary>
        private Document _doc;

        public SketchToposolidBoundaryExtender(IRectangleCreator rectangleCreator, IVisiblePointsDefiner visiblePointsDefiner, IVisibleContoursDefiner visibleContoursDefiner, IVisibleContourUniter visibleContourUniter)
        {
            _rectangleCreator = rectangleCreator;
            _visiblePointsDefiner = visiblePointsDefiner;
            _visibleContourUniter = visibleContourUniter;
            _visibleContoursDefiner = visibleContoursDefiner;
        }

        /// <summary>
        /// Works on the result of Copy() rather than on the manager's loop, and returns that
        /// working loop. An empty points list returns it untouched.
        /// </summary>
        public SketchLoop Extend(Document doc, IList<XYZ> points, double maxDistance)
        {
            Initialise(doc);
            var sketchLoop = _sketchManager.GetLoop().Copy();
            foreach (var item in points)
            {
                // Each point is first moved to the sketch level so that the inside test and the
                // visibility search compare points at one height.
                var point = _sketchManager.ElevatePointToSketchLevel(item);
                // Points already inside the loop need no extension and are skipped.
                if (sketchLoop.IsPointInside(point))
                    continue;

                ExtendSketch(sketchLoop, point, maxDistance);
            }
            return sketchLoop;
        }

        public void SetSketchManager(ISketchManager sketchManager)
        {
            _sketchManager = sketchManager;
        }

        /// <summary>
        /// Visibility is recomputed from the loop's current points and curves on every call, so
        /// each new point is tested against the loop as it stands at that moment.
        /// </summary>
        private void ExtendSketch(SketchLoop sketchLoop, XYZ sketchPoint, double maxDistance)
        {
            var sketchPoints = sketchLoop.GetPreliminaryPoints();
            var sketchLinesCurves = sketchLoop.GetCurves();
            var tree = _rectangleCreator.GetTree(sketchLinesCurves);
            var visibleRegions = _visiblePointsDefiner.Get(_doc, sketchPoints, tree, sketchPoint);

            var visibleContours = GetVisibleContours(visibleRegions, sketchPoint);
            var filteredVisibleContours = StrictVisibleContoursByDistance(visibleContours, maxDistance);
            _visibleContourUniter.Unite(_doc, filteredVisibleContours);
        }
        /// <summary>
        /// An empty list is returned as is. Otherwise each contour's Strict(maxDistance) result is
        /// kept only when IsValid holds, so the result can be shorter than the input.
        /// </summary>
        private IList<VisibleContour> StrictVisibleContoursByDistance(IList<VisibleContour> visibleContours,double maxDistance)
        {
            if (!visibleContours.Any())
                return visibleContours;

            var ENType = visibleContours.Select(x=>x.Strict(maxDistance)).Where(x=>x.IsValid).ToList();

            return ENType;
        }

        private IList<VisibleContour> GetVisibleContours(IList<VisiblePoint> visiblePoints, XYZ sketchPoint)
        {
            return _visibleContoursDefiner.Get(visiblePoints, sketchPoint);
        }

        private void Initialise(Document doc)
        {
            _doc = doc;
        }
    }
}
