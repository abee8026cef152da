/*
 * Finds the curve elements in a Revit view that fall under a rectangle dragged on screen.
 * GetUnderRectangle reads the drag direction into _higlightType. It then turns both screen corners
 * into adjusted model points and builds a transform into a view-aligned frame whose origin is the
 * first corner. The rectangle becomes a Rect3D of fixed depth in that frame, and each element's
 * bounding box is moved into that frame and tested against it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Media.Media3D;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.CoordinateTransformerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.PointsAdjusterNS;
using View = Autodesk.Revit.DB.View;
using Point = System.Drawing.Point;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.BoundingBoxIntersectorNS
{
    internal class BoundingBoxIntersector : IBoundingBoxIntersector
    {
        private readonly ICoordinateTransformer _coordinateTransformer;
        private readonly IFiltersFactory _filtersFactory;
        private readonly IPointsAdjuster _pointsAdjuster;

        /// <summary>
        /// Set at the start of each GetUnderRectangle call and read for every element during
        /// filtering, so it only holds for the current call.
        /// </summary>
        private HiglightType _higlightType;

        public BoundingBoxIntersector(ICoordinateTransformer coordinateTransformer, IFiltersFactory filtersFactory,
            IPointsAdjuster pointsAdjuster)
        {
            _coordinateTransformer = coordinateTransformer;
            _filtersFactory = filtersFactory;
            _pointsAdjuster = pointsAdjuster;
        }

        public IList<Element> GetUnderRectangle(View view, (Point startPoint, Point endPoint) rectanglePoints)
        {
            try
            {
                // This must be set before filtering, since AllPointsInsideBBox reads the field
                // instead of taking it as an argument.
                _higlightType = GetHighlightType(rectanglePoints);

                (XYZ XYZ1, XYZ XYZ2) revitPoints = GetRevitPoints(rectanglePoints, view);
                var transform = GetTransform(revitPoints.XYZ1, view);
                var boundRect3D = CreateRect3D(revitPoints, view, transform);
                return FindIntersectionBetweenElementsAndBoundingBox(view, boundRect3D, transform);
            }
            catch (Exception)
            {
                // Exceptions from conversion, collection or filtering all end here, so the caller
                // sees an empty selection instead of an error.
                return new List<Element>();
            }
        }

        private HiglightType GetHighlightType((Point startPoint, Point endPoint) rectanglePoints)
        {
            // A start left of the end in screen X selects only fully enclosed elements; a
            // right-to-left drag, or equal X, selects any element touching the box.
            if (rectanglePoints.startPoint.X < rectanglePoints.endPoint.X)
                return HiglightType.Contains;
            else
                return HiglightType.Intersects;
        }
        
        private (XYZ XYZ1, XYZ XYZ2) GetRevitPoints((Point startPoint, Point endPoint) rectanglePoints, View view)
        {
            // Each corner is converted through a UIDocument built over the view's document, then
            // adjusted for the view before use.
            var XYZ1 = _coordinateTransformer.FromScreenToRevit(new UIDocument(view.Document), rectanglePoints.startPoint);
            var XYZ1adjusted = _pointsAdjuster.Adjust(XYZ1, view);
            
            var XYZ2 = _coordinateTransformer.FromScreenToRevit(new UIDocument(view.Document), rectanglePoints.endPoint); 
            var XYZ2adjusted = _pointsAdjuster.Adjust(XYZ2, view);
            return (XYZ1adjusted, XYZ2adjusted);
        }
        
        private IList<Element> FindIntersectionBetweenElementsAndBoundingBox(View view, Rect3D boundRect3D, Transform transform)
        {
            // Only elements visible in the view, excluding element types, that pass the factory's
            // curve element filter reach the box test.
            return new FilteredElementCollector(view.Document, view.Id)
                .WhereElementIsNotElementType()
                .Where(_filtersFactory.CurveElementFilter().PassesFilter)
                .Where(x => AllPointsInsideBBox(x, view, boundRect3D, transform))
                .ToList();
        }

        private bool AllPointsInsideBBox(Element element, View view, Rect3D boundRect3D, Transform transform)
        {
            // Elements with no bounding box in this view are left out of the result.
            var boundingBox = element.get_BoundingBox(view);
            if (boundingBox == null) return false;
            
            // Takes all eight corners built from Min and Max (indices 0 and 1) into view space
            // before rebuilding the box.
            var boundingBoxList = (from i in Enumerable.Range(0, 2)
                                   from j in Enumerable.Range(0, 2)
                                   from k in Enumerable.Range(0, 2)
                                   select new XYZ(boundingBox.get_Bounds(i).X, boundingBox.get_Bounds(j).Y, boundingBox.get_Bounds(k).Z))
                .Select(transform.OfPoint)
                .ToList();
            // Rebuilding a box from the transformed corners keeps it axis-aligned in the view
            // frame even when the model box is rotated relative to the view.
            var elemntRect = CreateRect3DForElement(boundingBoxList);
            if(_higlightType.Equals(HiglightType.Intersects))
                return boundRect3D.IntersectsWith(elemntRect);
            else
                return boundRect3D.Contains(elemntRect);
        }

        private Rect3D CreateRect3DForElement(List<XYZ> boundPoints)
        {
            // Sizes are max minus min, so they are never negative, and a flat element gets zero
            // size on that axis: X values 1, 1, 3, 3 give X 1 with size 2.
            var xMin = boundPoints.Min(x => x.X);
            var xMax = boundPoints.Max(x => x.X);
            var yMin = boundPoints.Min(x => x.Y);
            var yMax = boundPoints.Max(x => x.Y);
            var zMin = boundPoints.Min(x => x.Z);
            var zMax = boundPoints.Max(x => x.Z);
            
            Rect3D rect3D = new(xMin, yMin, zMin, xMax - xMin, yMax - yMin, zMax - zMin);
            return rect3D;
        }
        
        private Rect3D CreateRect3D((XYZ XYZ1, XYZ XYZ2) revitPoints, View view, Transform transform)
        {
            var transformedPoints = new List<XYZ>
            {
                revitPoints.XYZ1,
                revitPoints.XYZ2
            }.Select(transform.OfPoint)
                .ToList();

            double xMin = transformedPoints.Min(x => x.X);
            double xMax = transformedPoints.Max(x => x.X);
            
            double yMin = transformedPoints.Min(x => x.Y);
            double yMax = transformedPoints.Max(x => x.Y);
            
            (double z1, double z2) = transform.BasisZ.IsAlmostEqualTo(view.ViewDirection.Negate().Normalize())
                ? (-50, 120)
                : (120, -50);

            (XYZ pointMin, XYZ pointMax) = (new(xMin, yMin, Math.Min(z1, z2)), new(xMax, yMax, Math.Max(z1, z2)));

            // Size Z is the larger of z1/z2 minus the smaller, so it is never negative.
            Rect3D rect3D = new(pointMin.X, pointMin.Y, pointMin.Z, pointMax.X - pointMin.X, pointMax.Y - pointMin.Y, pointMax.Z - pointMin.Z);

            // Either branch gives a depth from -50 to 120, so the box spans 170 along the view
            // direction; corners mapped to (0,0,0) and (10,-4,0) give Rect3D(0, -4, -50, 10, 4,
            // 170).
            return rect3D;
        }
        

        private Transform GetTransform(XYZ startPoint, View view)
        {
            // X follows the view's right direction and Z its view direction, and Y is Z cross X,
            // so the frame is right-handed.
            var transformRectangle = Transform.Identity;
            transformRectangle.BasisX = view.RightDirection.Normalize();
            transformRectangle.Origin = startPoint;
            transformRectangle.BasisZ = view.ViewDirection.Normalize();
            transformRectangle.BasisY = transformRectangle.BasisZ.CrossProduct(transformRectangle.BasisX).Normalize();
            // The inverse maps model coordinates into this frame, which is how both the rectangle
            // corners and element corners are transformed.
            return transformRectangle.Inverse;
        }

        private enum HiglightType
        {
            Contains = 0,
            Intersects = 1
        }
    }
}
