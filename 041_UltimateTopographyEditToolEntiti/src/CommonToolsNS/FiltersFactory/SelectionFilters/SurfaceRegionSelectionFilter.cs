/*
 * Restricts a Revit pick to work-plane elements and rebuilds a surface-region preview as the
 * cursor moves. AllowElement may first run a pending zoom-to-fit. AllowReference passes the
 * hovered point to RedrawPreview. RedrawPreview projects that point along the view direction onto
 * a plane parallel to the sketch plane, skips repeats by checking _lastPoint, and then asks the
 * preview creator to rebuild.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionPreviewCreatorNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters
{
    internal class SurfaceRegionSelectionFilter : ISelectionFilter
    {
        private readonly Document _doc;
        private readonly ISpecifySurfaceRegionPreviewCreator _previewCreator;
        /// <summary>
        /// Holds the last projected point that rebuilt the preview; it is null until the first
        /// rebuild, so the first projected point is never skipped.
        /// </summary>
        private XYZ _lastPoint;
        private readonly UIDocument _uidoc;
        private readonly ElementFilter _workPlaneFilter;
        private readonly IZoomToFitManager _zoomToFitManager;


        public SurfaceRegionSelectionFilter(UIDocument uidoc, 
            ISpecifySurfaceRegionPreviewCreator previewCreator,
            IFiltersFactory filtersFactory)
        {
            _uidoc = uidoc;
            _doc = uidoc.Document;
            _previewCreator = previewCreator;
            _workPlaneFilter = filtersFactory.WorkPlaneElementFilter;
            _zoomToFitManager = IoCContainer.ResolveMain<IZoomToFitManager>();
        }


        public bool AllowElement(Element elem)
        {
            if (_zoomToFitManager.NeedToBeLaunch())
                _zoomToFitManager.ZoomToFit();

            return _workPlaneFilter.PassesFilter(elem);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // Redraws for every hovered reference and always returns true, so this filter never
            // blocks a reference.
            RedrawPreview(reference.GlobalPoint);
            return true;
        }


        private void RedrawPreview(XYZ point)
        {
            if (point == null) 
                return;

            XYZ pointOnSketch = GetPointOnSketch(point);
            if (pointOnSketch == null || AreSameAsLast(pointOnSketch)) return;

            _lastPoint = pointOnSketch;
            _previewCreator.RebuildPreview(pointOnSketch);

            // Regenerating and refreshing make the rebuilt preview visible while the pick is still
            // running.
            _doc.Regenerate();
            _uidoc.RefreshActiveView();
        }

        private XYZ GetPointOnSketch(XYZ point)
        {
            var plane = _uidoc.ActiveGraphicalView.SketchPlane.GetPlane();
            Transform transform = GetTransform(plane);

            // The point and a second point one view-direction step away define the view ray. Both
            // are moved into plane-local coordinates and ordered by local Z.
            var sortedByZ = new List<XYZ> { point, point + _uidoc.ActiveGraphicalView.ViewDirection }
                .Select(transform.Inverse.OfPoint)
                .OrderBy(x => x.Z)
                .ToList();

            // A ray almost parallel to the sketch plane, with a local Z change under 0.0001, has
            // no usable crossing, so null is returned.
            if (System.Math.Abs(sortedByZ[1].Z - sortedByZ[0].Z) < 0.0001) 
                return null;

            // shift scales the ray step to reach local Z = 1000. For Z values 2 and 3, shift is
            // 998, and the normalized direction times the distance is the full step, so the result
            // lands at Z 2 + 998 = 1000.
            var shift = (1000 - sortedByZ[0].Z) / (sortedByZ[1].Z - sortedByZ[0].Z);
            var pntTrans = sortedByZ[0] + (sortedByZ[1] - sortedByZ[0]).Normalize() *
                sortedByZ[0].DistanceTo(sortedByZ[1]) * shift;
            return transform.OfPoint(pntTrans);
        }

        private Transform GetTransform(Plane plane)
        {
            Transform transform = Transform.Identity;
            transform.Origin = plane.Origin;
            transform.BasisX = plane.XVec;
            transform.BasisY = transform.BasisX.CrossProduct(transform.BasisZ).Normalize();
            transform.BasisZ = plane.Normal;
            return transform;
        }


        private bool AreSameAsLast(XYZ point)
        {
            if (_lastPoint == null) return false;
            // Only X and Y are compared because Z is flattened to a constant, so a move under
            // 0.001 in plan skips the rebuild.
            return FlatPoint(_lastPoint).DistanceTo(FlatPoint(point)) < 0.001;
        }

        private XYZ FlatPoint(XYZ point)
        {
            return new XYZ(point.X, point.Y, 1000);
        }
    }
}
