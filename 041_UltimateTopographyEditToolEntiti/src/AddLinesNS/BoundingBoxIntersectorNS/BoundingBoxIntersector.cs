/*
 * Finds the curve elements in a view that a rectangle dragged on screen selects. Both screen
 * corners are converted to model points and adjusted. A frame is then built with its origin at the
 * first corner, X along the view's right direction and Z along its view direction, and its inverse
 * maps the model into that frame. The rectangle becomes an axis-aligned Rect3D there with a fixed
 * depth, and each candidate's view bounding box is mapped the same way and then tested. The
 * direction of the drag chooses between an intersect test and a contain test.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.CoordinateTransformerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.PointsAdjusterNS;
using Point = System.Drawing.Point;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.BoundingBoxIntersectorNS {
    internal class BoundingBoxIntersector : IBoundingBoxIntersector {
        private readonly ICoordinateTransformer _coordinateTransformer;
        private readonly IFiltersFactory        _filtersFactory;
        private readonly IPointsAdjuster        _pointsAdjuster;

        /// <summary>
        /// Set at the start of each GetUnderRectangle call and read later by AllPointsInsideBBox,
        /// so calls on one instance must not overlap.
        /// </summary>
        private HiglightType _higlightType;

        public BoundingBoxIntersector(ICoordinateTransformer coordinateTransformer, IFiltersFactory filtersFactory, IPointsAdjuster pointsAdjuster) {
            _coordinateTransformer = coordinateTransformer;
            _filtersFactory        = filtersFactory;
            _pointsAdjuster        = pointsAdjuster;
        }

        /// <summary>
        /// Any exception in conversion or collection yields an empty list rather than propagating.
        /// </summary>
        public IList<Element> GetUnderRectangle(View view, (Point firstPoint, Point lastPoint) rectanglePoints) {
            try {
                // Must be assigned before filtering runs, because the per-element test reads it.
                _higlightType = GetHighlightType(rectanglePoints);

                var revitPoints = GetRevitPoints(rectanglePoints, view);
                var transform   = GetTransform(revitPoints.first, view);
                var boundRect3D = CreateRect3D(revitPoints, view, transform);

                return FindIntersectionBetweenElementsAndBoundingBox(view, boundRect3D, transform);
            } catch (Exception) {
                return new List<Element>();
            }
        }

        private HiglightType GetHighlightType((Point firstPoint, Point lastPoint) rectanglePoints) {
            // Example: a drag from X=300 to X=100 gives Intersects, and so do equal X values,
            // while a drag from 100 to 300 gives Contains.
            if (rectanglePoints.firstPoint.X >= rectanglePoints.lastPoint.X) {
                return HiglightType.Intersects;
            }

            return HiglightType.Contains;
        }

        private (XYZ first, XYZ second) GetRevitPoints((Point firstPoint, Point lastPoint) rectanglePoints, View view) {
            // Each corner goes through screen-to-model conversion with a UIDocument built from the
            // view's document, and then through the adjuster.
            var pointOne = _coordinateTransformer.FromScreenToRevit(new UIDocument(view.Document), rectanglePoints.firstPoint);
            var adjustedPointOne = _pointsAdjuster.Adjust(pointOne, view);
            var pointTwo = _coordinateTransformer.FromScreenToRevit(new UIDocument(view.Document), rectanglePoints.lastPoint);
            var adjustedPointTwo = _pointsAdjuster.Adjust(pointTwo, view);

            return (adjustedPointOne, adjustedPointTwo);
        }

        private IList<Element> FindIntersectionBetweenElementsAndBoundingBox(View view, Rect3D boundRect3D, Transform transform) {
            // Scoping the collector to the view id limits candidates to elements in that view, and
            // element types are dropped before the curve filter runs.
            return new FilteredElementCollector(view.Document, view.Id).WhereElementIsNotElementType()
                .Where(_filtersFactory.CurveElementFilter().PassesFilter)
                .Where(x => AllPointsInsideBBox(x, view, boundRect3D, transform)).ToList();
        }

        /// <summary>
        /// Despite the name, this returns an intersect or contain result according to the current
        /// mode, and an element with no bounding box in the view is excluded.
        /// </summary>
        private bool AllPointsInsideBBox(Element element, View view, Rect3D boundRect3D, Transform transform) {
            var bbElement = element.get_BoundingBox(view);

            if (bbElement == null) return false;

            // All eight corners are mapped into view space, then rebuilt as an
            // axis-aligned box there.
            var boundPoints = (from i in Enumerable.Range(0, 2)
                               from j in Enumerable.Range(0, 2)
                               from k in Enumerable.Range(0, 2)
                               select new XYZ(bbElement.get_Bounds(i).X, bbElement.get_Bounds(j).Y, bbElement.get_Bounds(k).Z))
                .Select(transform.OfPoint).ToList();

            // Rotating a box can tilt it, so the min and max of all eight mapped corners give the
            // enclosing box in view space.
            var rect3DElement = CreateRect3DForElement(boundPoints);

            if (_higlightType.Equals(HiglightType.Intersects)) {
                return boundRect3D.IntersectsWith(rect3DElement);
            }

            return boundRect3D.Contains(rect3DElement);
        }

        private Rect3D CreateRect3DForElement(List<XYZ> boundPoints) {
            var minX = boundPoints.Min(x => x.X);
            var maxX = boundPoints.Max(x => x.X);
            var minY = boundPoints.Min(x => x.Y);
            var maxY = boundPoints.Max(x => x.Y);
            var minZ = boundPoints.Min(x => x.Z);
            var maxZ = boundPoints.Max(x => x.Z);

            // Rect3D takes an origin plus sizes, so each size is max minus min and never negative.
            return new Rect3D(minX, minY, minZ, maxX - minX, maxY - minY, maxZ - minZ);
        }

        private Rect3D CreateRect3D((XYZ first, XYZ second) revitPoints, View view, Transform transform) {
            var cornerPoints = new[] { revitPoints.first, revitPoints.second };
            // The first corner is the transform's origin, so it maps to the origin of view space.
            var points = cornerPoints.ToList().Select(transform.OfPoint).ToList();

            var minX = points.Min(x => x.X);
            var maxX = points.Max(x => x.X);
            var minY = points.Min(x => x.Y);
            var maxY = points.Max(x => x.Y);
            double minZ;
            double maxZ;

            // The rectangle gets a slab 15 units deep. It spans -15 to 0 when the Z basis matches
            // the reversed view direction, and 0 to 15 otherwise.
            if (transform.BasisZ.IsAlmostEqualTo(view.ViewDirection.Negate().Normalize())) {
                minZ = -15;
                maxZ = 0;
            } else {
                minZ = 0;
                maxZ = 15;
            }

            var startPoint = new XYZ(minX, minY, minZ);
            var endPoint = new XYZ(maxX, maxY, maxZ);

            return new Rect3D(startPoint.X, startPoint.Y, startPoint.Z,
                              endPoint.X - startPoint.X, endPoint.Y - startPoint.Y, endPoint.Z - startPoint.Z);
        }

        private Transform GetTransform(XYZ startPoint, View view) {
            var transform = Transform.Identity;
            transform.Origin = startPoint;
            transform.BasisX = view.RightDirection.Normalize();
            transform.BasisZ = view.ViewDirection.Normalize();
            // BasisY is derived as Z cross X so that the three axes form a right-handed frame.
            transform.BasisY = transform.BasisZ.CrossProduct(transform.BasisX).Normalize();

            // The inverse is returned so that OfPoint maps model coordinates into this
            // view-aligned frame.
            return transform.Inverse;
        }

        private enum HiglightType {
            Contains   = 0,
            Intersects = 1,
        }
    }
}
