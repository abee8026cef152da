/*
 * Limits a Revit pick to elements in the OST_CLines category and uses each hovered reference to
 * drive a live preview. AllowReference takes the reference's global point and projects it along
 * the active view direction onto the view's sketch plane. If the new point is at least one unit
 * from the previous one in XY, the preview creator rebuilds inside its own transaction. The last
 * projected point is the only state kept between calls.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan
{
    public class SurfaceRegionSelectionFilter : ISelectionFilter
    {
        private readonly Document doc;
        private readonly SpecifySurfaceRegionPreviewCreator _previewCreator;
        private XYZ _oldPoint;
        private XYZ _worldOrigin;
        private readonly UIDocument _uidoc;
        private readonly ElementCategoryFilter filter;

        public SurfaceRegionSelectionFilter(
            UIDocument uidoc,
            SpecifySurfaceRegionPreviewCreator previewCreator)
        {
            _uidoc = uidoc;
            doc = uidoc.Document;
            _previewCreator = previewCreator;
            filter = new ElementCategoryFilter(BuiltInCategory.OST_CLines);
        }

        public bool AllowElement(Element elem)
        {
            var iseleMent = filter.PassesFilter(elem);
            return iseleMent;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            var point = reference.GlobalPoint;
            UpdateCurrentPoint(point);
            // Every reference is accepted, because this hook only feeds the preview.
            return true;
        }

        /// <summary>
        /// 更新当前点位置
        /// </summary>
        /// <param name="globalPoint"></param>
        private void UpdateCurrentPoint(XYZ globalPoint)
        {
            if (globalPoint == null) return;
            var point = CalculateThePointProjectedOntoTheViewdection(globalPoint);
            if (IsSameToTheLastPoint(point)) return;
            _oldPoint = point;
            // The rebuild gets its own transaction, committed on each update, and the finally
            // block disposes it even if RebuildPreview throws.
            var ts = new Transaction(doc);
            try
            {
                ts.Start("更新当前二维光标位置：");
                _previewCreator.RebuildPreview(point);
                ts.Commit();
            }
            finally
            {
                ts.Dispose();
            }
        }

        private XYZ CalculateThePointProjectedOntoTheViewdection(XYZ origion)
        {
            //将视图平面的变换变成一个变换
            var sketchPlane = _uidoc.ActiveGraphicalView.SketchPlane.GetPlane();
            var transform = BuildTransformFromSketch(sketchPlane);
            //将两个点投影到视图平面上
            XYZ EndLine = origion + _uidoc.ActiveGraphicalView.ViewDirection;
            var points = new List<XYZ>()
            {
                origion,
                EndLine
            }.Select(p => transform.Inverse.OfPoint(p));
            // Sorting by local Z makes the interpolation below always start from the lower point.
            var pointsList = points.OrderBy(m => m.Z).ToList();
            XYZ intersection;
            // A near-zero Z difference means the view direction lies in the plane, so null is
            // returned.
            if (Math.Abs(pointsList[1].Z - pointsList[0].Z) < 0.001)
            {
                intersection = null;
            }
            else
            {
                // This is the fraction along the segment where local Z reaches 0. For Z values -2
                // and 3 it is 0.4, and because the unit vector is rescaled by the full length, the
                // step is 0.4 of the segment.
                var vectorInputLenth = (0 - pointsList[0].Z) / (pointsList[1].Z - pointsList[0].Z);
                var CurveLenth = pointsList[0].DistanceTo(pointsList[1]);
                var vectorInput = (pointsList[1] - pointsList[0]).Normalize() * CurveLenth * vectorInputLenth;
                var pointProjected = pointsList[0] + vectorInput;
                intersection = transform.OfPoint(pointProjected);
            }

            return intersection;
        }

        //根据草图平面的原点和方向建立一个基变换
        private Transform BuildTransformFromSketch(Plane plane)
        {
            var transform = Transform.Identity;
            transform.Origin = plane.Origin;
            transform.BasisX = plane.XVec;
            transform.BasisZ = plane.Normal;
            transform.BasisY = transform.BasisX.CrossProduct(transform.BasisZ).Normalize();
            var norVisableTransform = transform;
            return norVisableTransform;
        }

        private bool IsSameToTheLastPoint(XYZ point)
        {
            // Only X and Y are compared, so (0,0,5) and (0.5,0.5,9), which are 0.71 apart, count
            // as the same and skip the rebuild.
            var same = this._oldPoint != null && FlattenPoint(_oldPoint).DistanceTo(FlattenPoint(point)) < 1;
            return same;
        }

        private XYZ FlattenPoint(XYZ point)
        {
            // A null point, for example from a parallel projection, is treated as the origin.
            if (point == null)
            {
                point = new XYZ();

            }
            var result = new XYZ(point.X, point.Y, 0);
            return result;
        }
    }
}
