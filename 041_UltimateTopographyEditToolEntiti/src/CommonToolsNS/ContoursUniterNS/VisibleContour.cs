/*
 * Holds a run of points on one sketch loop as seen from a view point, and edits that loop. Strict
 * trims the run to the stretch around its nearest point that lies within a distance. AddToLoop
 * replaces the loop's curves between the first and last points with two lines that meet at the
 * view point. Connect then drops the curves between two such contours and needs LeftLine,
 * RightLine and their directions, which only AddToLoop sets. AddToLoop must therefore run on both
 * contours before Connect.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS
{
    internal class VisibleContour
    {
        private readonly XYZ _viewPoint;
        /// <summary>
        /// The point nearest the view point; Strict grows its kept range outward from this index.
        /// </summary>
        private VisiblePoint _minDistancePoint;
        public IList<VisiblePoint> VisiblePoints { get; }
        public SketchLoop SketchLoop { get; private set; }
        public XYZ FirstPoint => VisiblePoints.First().Point;
        public XYZ LastPoint => VisiblePoints.Last().Point;
        public SketchCurve RightLine { get; private set; }
        public SketchCurve LeftLine { get; private set; }
        public XYZ LeftLineDirection { get; private set; }
        public XYZ RightLineDirection { get; private set; }
        public double MinDistance { get; }
        public bool IsValid { get; }

        public VisibleContour(IList<VisiblePoint> visiblePoints, XYZ viewPoint)
        {
            // Here every property stays at its default: IsValid false and VisiblePoints null.
            // Callers must check IsValid before using other members.
            if (visiblePoints.Count < 3)
            {
                return;
            }

            _viewPoint = viewPoint;
            VisiblePoints = visiblePoints;
            // The loop comes from the first point alone.
            SketchLoop = VisiblePoints.FirstOrDefault()?.VisibleLoop;
            _minDistancePoint = GetMinDistancePoint(visiblePoints, viewPoint);
            MinDistance = _minDistancePoint.Point.DistanceTo(viewPoint);
            IsValid = true;
        }

        /// <summary>
        /// Ties keep the later point: distances 5, 3, 3 return the third point. Aggregate needs a
        /// non-empty list, which the constructor's count check ensures.
        /// </summary>
        private VisiblePoint GetMinDistancePoint(IList<VisiblePoint> visiblePoints, XYZ viewPoint)
        {
            return visiblePoints
                .Aggregate((x, y) =>
                    x.Point.DistanceTo(viewPoint) < y.Point.DistanceTo(viewPoint) ? x : y);
        }

        /// <summary>
        /// Marks each point with a direct shape and a text note showing its index. Like any Revit
        /// element creation, this needs an open transaction.
        /// </summary>
        public void Draw(Document doc)
        {
            var points = VisiblePoints.Select(s => s.Point).ToList();
            var directShapeCreator = IoCContainer.ResolveMain<IDirectShapeCreator>();
            directShapeCreator.Create(points.Select(Point.Create).Cast<GeometryObject>().ToList());

            for (int i = 0; i < points.Count; i++)
            {
                TextNote.Create(doc, doc.ActiveView.Id, points[i], (1 / 110.0), i.ToString(), doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType));
            }
        }

        public void AddToLoop()
        {
            // The loop is split at the end points before the curves between them are taken, so the
            // removed stretch should end at those points.
            SketchLoop.Split(VisiblePoints.First().Point, VisiblePoints.Last().Point);
            // The right line runs from the first point to the view point and the left line from
            // the view point to the last point. The loop then detours first point, view point,
            // last point.
            var rightLine = Line.CreateBound(FirstPoint, _viewPoint);
            var removeCurves = SketchLoop.TakeCurvesBetween(VisiblePoints.First().Point, VisiblePoints.Last().Point).Item1;
            var leftLine = Line.CreateBound(_viewPoint, LastPoint);
            LeftLine = new SketchCurve(leftLine);
            RightLine = new SketchCurve(rightLine);
            LeftLineDirection = leftLine.Direction.Normalize();
            RightLineDirection = rightLine.Direction.Normalize();
            // Captured before removal so the two new lines take the place of the first removed
            // curve.
            var index = SketchLoop.SketchCurves.IndexOf(removeCurves.FirstOrDefault());

            foreach (var item in removeCurves)
            {
                SketchLoop.SketchCurves.Remove(item);
            }

            // After removal the captured index can point past the end, and an empty stretch gives
            // -1; either way the two lines go at the end of the list.
            if (index < 0 || index > SketchLoop.SketchCurves.Count)
            {
                index = SketchLoop.SketchCurves.Count;
            }
            SketchLoop.SketchCurves.Insert(index, RightLine);
            SketchLoop.SketchCurves.Insert(index + 1, LeftLine);
        }

        public bool AreSameLoop(VisibleContour visibleContour)
        {
            // Reference comparison: contours are on the same loop only if they hold the same
            // SketchLoop instance.
            return SketchLoop == visibleContour.SketchLoop;
        }

        public bool ArePossibleToConnect(VisibleContour visibleRegion)
        {
            // Both vectors leave the view point: this contour's left line toward its last point
            // and the reversed next right line toward the next first point. For unit vectors Z is
            // the sine of the turn, so 0.1 asks for a counterclockwise turn of about 5.7 degrees
            // or more. Example: (1,0,0) against (0,1,0) gives Z = 1.
            return LeftLineDirection.CrossProduct(visibleRegion.RightLineDirection.Negate()).Z > 0.1;
        }

        public void Connect(VisibleContour nextVisibleContour)
        {
            if (this == nextVisibleContour)
            {
                return;
            }

            if (!ArePossibleToConnect(nextVisibleContour))
            {
                return;
            }

            ConnectSameVisibleRegions(nextVisibleContour);
        }

        private void SetSkecthLoop(SketchLoop sketchLoop)
        {
            SketchLoop = sketchLoop;
        }

        private void ConnectSameVisibleRegions(VisibleContour nextVisibleRegion)
        {
            // Removing these curves and the two inner lines leaves this right line and the next
            // left line meeting at the view point.
            var removedCurves = SketchLoop.TakeCurvesBetween(LastPoint, nextVisibleRegion.FirstPoint);

            SketchLoop.SketchCurves.Remove(LeftLine);
            SketchLoop.SketchCurves.Remove(nextVisibleRegion.RightLine);

            foreach (var item in removedCurves.Item1)
            {
                SketchLoop.SketchCurves.Remove(item);
            }
        }

        /// <summary>
        /// Example: distances 9, 4, 2, 5, 8 with max 6 keep indices 1 to 3. With max 4.5 only two
        /// points remain, so the result is invalid.
        /// </summary>
        public VisibleContour Strict(double maxDistance)
        {
            if (MinDistance > maxDistance)
            {
                return GetInvalid();
            }

            var indexOfMinDistancePoint = VisiblePoints.IndexOf(_minDistancePoint);
            var minIndex = GetMinIndex(indexOfMinDistancePoint, maxDistance);
            var maxIndex = GetMaxIndex(indexOfMinDistancePoint, maxDistance);

            return new VisibleContour(
                VisiblePoints.ToList().GetRange(minIndex, maxIndex - minIndex + 1).ToList(), _viewPoint);
        }

        private int GetMaxIndex(int indexOfMinDistancePoint, double maxDistance)
        {
            // Stops at the first point beyond range; later points that come back within range are
            // dropped.
            for (int i = indexOfMinDistancePoint + 1; i < VisiblePoints.Count; i++)
            {
                if (VisiblePoints[i].Point.DistanceTo(_viewPoint) > maxDistance)
                {
                    return i - 1;
                }
            }

            return VisiblePoints.Count - 1;
        }

        private int GetMinIndex(int indexOfMinDistancePoint, double maxDistance)
        {
            for (int i = indexOfMinDistancePoint - 1; i > -1; i--)
            {
                if (VisiblePoints[i].Point.DistanceTo(_viewPoint) > maxDistance)
                {
                    return i + 1;
                }
            }

            return 0;
        }

        private VisibleContour GetInvalid()
        {
            // An empty list makes the constructor return early, so IsValid is false.
            return new VisibleContour(new List<VisiblePoint>(), null);
        }
    }
}
