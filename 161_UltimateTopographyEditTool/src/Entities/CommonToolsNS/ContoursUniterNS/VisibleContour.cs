/*
 * Holds an ordered run of at least three points on one sketch loop, together with a view point and
 * the point of the run nearest to it. Strict trims the run to the contiguous stretch around that
 * nearest point that lies within a maximum distance. AddToLoop must run before Connect, because
 * Connect reads the lines and directions it sets. AddToLoop cuts the loop at the run's ends and
 * replaces the curves between them with a path from the first point to the view point and on to
 * the last point. Connect then joins two such contours by deleting the lines and curves between
 * them.
 */
using Autodesk.Revit.DB;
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
        private VisiblePoint _minDistancePoint;
        public IList<VisiblePoint> VisiblePoints { get; }
        public SketchLoop SketchLoop { get; private set; }
        /// <summary>
        /// FirstPoint and LastPoint only work on a valid contour, since VisiblePoints is null
        /// otherwise.
        /// </summary>
        public XYZ FirstPoint => VisiblePoints.First().Point;
        public XYZ LastPoint => VisiblePoints.Last().Point;
        public SketchCurve RightLine { get; private set; }
        public SketchCurve LeftLine { get; private set; }
        public XYZ LeftLineDirection { get; private set; }
        public XYZ RightLineDirection { get; private set; }

        public double MinDistance { get; }
        public bool IsValid { get; } = false;

        public VisibleContour(IList<VisiblePoint> visiblePoints, XYZ viewPoint)
        {
            // With fewer than three points, IsValid stays false and every other property stays
            // null; GetInvalid relies on this by passing an empty list.
            if(visiblePoints.Count<3) return;

            _viewPoint=viewPoint;
            VisiblePoints=visiblePoints;
            SketchLoop=VisiblePoints.FirstOrDefault()?.VisibleLoop;
            _minDistancePoint=GetMinDistancePoint(visiblePoints, viewPoint);
            MinDistance=_minDistancePoint.Point.DistanceTo(viewPoint);
            IsValid=true;
        }
        private VisiblePoint GetMinDistancePoint(IList<VisiblePoint> visiblePoints, XYZ viewPoint)
        {
            // The strict comparison keeps the earlier point on ties, so the first nearest point
            // wins. The list is never empty here because of the count check.
            return visiblePoints.Aggregate((x, y) => x.Point.DistanceTo(viewPoint)<y.Point.DistanceTo(viewPoint) ? x : y);
        }
        public void Draw(Document doc)
        {
            var points = VisiblePoints.Select(s => s.Point).ToList();
            var directShapeCReator = IoCContainer.ResolveMain<IDirectShapeCreator>();
            directShapeCReator.Create(points.Select(Autodesk.Revit.DB.Point.Create).Cast<GeometryObject>().ToList());

            for(int i = 0; i < points.Count; i += 1)
            {
                // Each point is labelled with its index in VisiblePoints, so the order of the run
                // can be checked in the view.
                TextNote.Create(doc, doc.ActiveView.Id, points[i], (1 / 110.0), i.ToString(), doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType));
            }
        }

        public void AddToLoop()
        {
            SketchLoop.Split(VisiblePoints.First().Point, VisiblePoints.Last().Point);

            // RightLine runs from the first point to the view point and LeftLine from the view
            // point to the last point, so inserting them in that order keeps the loop's path
            // continuous.
            var lineRight = Line.CreateBound(FirstPoint, _viewPoint);
            RightLineDirection = lineRight.Direction.Normalize();
            RightLine = new SketchCurve(lineRight);

            var borderCurves = SketchLoop.TakeCurvesBetween(VisiblePoints.First().Point, VisiblePoints.Last().Point).Item1;
            // The index of the first border curve is taken before the curves are removed, so the
            // two new lines land where the removed stretch began.
            var position = SketchLoop.SketchCurves.IndexOf(borderCurves.FirstOrDefault());

            var lineLeft = Line.CreateBound(_viewPoint, LastPoint);
            LeftLineDirection = lineLeft.Direction.Normalize();
            LeftLine = new SketchCurve(lineLeft);

            foreach(var sketchCurve in borderCurves)
            {
                SketchLoop.SketchCurves.Remove(sketchCurve);
            }

            // If the stretch ran past the end of the list, or was empty, the lines go at the end.
            if(position<0||position>SketchLoop.SketchCurves.Count) position=SketchLoop.SketchCurves.Count;
            SketchLoop.SketchCurves.Insert(position, RightLine);
            SketchLoop.SketchCurves.Insert(position+1, LeftLine);
        }
        public bool AreSameLoop(VisibleContour visibleContour) => SketchLoop==visibleContour.SketchLoop;
        public bool ArePossibleToConnect(VisibleContour visibleRegion)
        {
            // This is the Z of the cross product of this contour's left direction with the
            // reversed right direction of the next contour. For example, (1,0,0) against a right
            // direction of (0,-1,0) reversed to (0,1,0) gives 1*1-0*0=1, so they can connect. A
            // right direction of (0,1,0) gives -1 and they cannot. The 1e-6 margin rejects
            // parallel lines.
            return LeftLineDirection.CrossProduct(visibleRegion.RightLineDirection.Negate()).Z>1e-6;
        }

        public void Connect(VisibleContour nextVisibleContour)
        {
            // This is a reference comparison, so only the very same instance is skipped.
            if(this==nextVisibleContour) return;
            if(!ArePossibleToConnect(nextVisibleContour)) return;

            ConnectSameVisibleRegions(nextVisibleContour);
        }

        private void SetSkecthLoop(SketchLoop sketchLoop)
        {
            SketchLoop=sketchLoop;
        }
        private void ConnectSameVisibleRegions(VisibleContour nextVisibleRegion)
        {
            (var removedCurves, _) = SketchLoop.TakeCurvesBetween(LastPoint, nextVisibleRegion.FirstPoint);

            SketchLoop.SketchCurves.Remove(LeftLine);
            SketchLoop.SketchCurves.Remove(nextVisibleRegion.RightLine);

            foreach(var curve in removedCurves)
                SketchLoop.SketchCurves.Remove(curve);
        }

        public VisibleContour Strict(double maxDistance)
        {
            // For example, with distances 5,3,2,4,6 and a max of 4.5, the nearest index is 2.
            // GetMinIndex stops at 5 and returns 1, and GetMaxIndex stops at 6 and returns 3,
            // which keeps indices 1 to 3. A result with fewer than three points comes back
            // invalid.
            if(MinDistance>maxDistance) return GetInvalid();

            var indexOfMinDistancePoint = VisiblePoints.IndexOf(_minDistancePoint);

            var minIndex = GetMinIndex(indexOfMinDistancePoint, maxDistance);
            var maxIndex = GetMaxIndex(indexOfMinDistancePoint, maxDistance);

            var intervals = VisiblePoints.ToList().GetRange(minIndex, maxIndex-minIndex+1).ToList();

            return new VisibleContour(intervals, _viewPoint);
        }
        private int GetMaxIndex(int indexOfMinDistancePoint, double maxDistance)
        {
            // The scan stops at the first point beyond the limit, so later points that come back
            // within range are not kept and the stretch stays contiguous.
            for(int i = indexOfMinDistancePoint+1; i < VisiblePoints.Count; i+=1)
            {
                if(VisiblePoints[i].Point.DistanceTo(_viewPoint)>maxDistance)
                {
                    return i-1;
                }
            }
            return VisiblePoints.Count-1;
        }
        private int GetMinIndex(int indexOfMinDistancePoint, double maxDistance)
        {
            for(int i = indexOfMinDistancePoint-1; i > -1; i-=1)
            {
                if(VisiblePoints[i].Point.DistanceTo(_viewPoint)>maxDistance)
                {
                    return i+1;
                }
            }
            return 0;
        }
        private VisibleContour GetInvalid()
        {
            return new VisibleContour(new List<VisiblePoint>(), null);
        }
    }
}
