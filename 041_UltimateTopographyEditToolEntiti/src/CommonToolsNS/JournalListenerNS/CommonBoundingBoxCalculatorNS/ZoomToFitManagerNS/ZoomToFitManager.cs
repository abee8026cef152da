/*
 * Zooms the active view so that the topography element's bounding boxes and the view's own
 * bounding box fit on screen, seen along a stored view direction. Callers supply the UIDocument
 * through Init and the directions through SetDirectionsForZoomToFit, and NeedToBeLaunch reports
 * whether both directions are set. ZoomToFit merges the boxes and pads them. It turns their
 * corners into a frame built from the directions, takes the extreme rectangle there and maps it
 * back to model space for the zoom. The directions are cleared in a finally block, so each pair
 * serves one ZoomToFit call even if it returns early or throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS.CommonBoundingBoxCalculatorNS.ZoomToFitManagerNS
{
    internal class ZoomToFitManager : IZoomToFitManager
    {
        private readonly ICommonBoundingBoxCalculator _commonBoundingBoxCalculator;
        private readonly ITopoManager _topoManager;
        private XYZ _viewDirection;
        private XYZ _rightDirection;
        private UIDocument _uiDoc;

        public ZoomToFitManager(ICommonBoundingBoxCalculator commonBoundingBoxCalculator, ITopoManager topoManager)
        {
            _commonBoundingBoxCalculator = commonBoundingBoxCalculator;
            _topoManager = topoManager;
        }

        public void SetDirectionsForZoomToFit(XYZ viewDirection, XYZ rightDirection)
        {
            _viewDirection = viewDirection;
            _rightDirection = rightDirection;
        }

        public bool NeedToBeLaunch()
        {
            if (_viewDirection is null)
                return false;

            return _rightDirection is not null;
        }

        public void Init(UIDocument uiDoc)
        {
            _uiDoc = uiDoc;
        }

        public void ZoomToFit()
        {
            try
            {
                if (_viewDirection is null || _rightDirection is null)
                    return;

                UIView uiView = GetUIView(_uiDoc);
                // The result is null when the active graphical view has no open UI view, and then
                // nothing is zoomed, although the directions are still cleared.
                if (uiView is null)
                    return;

                BoundingBoxXYZ viewBoundingBox = _commonBoundingBoxCalculator.GetBoundingBox(uiView.ViewId);

                // Append ensures at least one box, so Aggregate without a seed does not fail on an
                // empty sequence. The first box serves as the accumulator and is changed in place.
                BoundingBoxXYZ fullBoundingBox = _topoManager.GetTopoElement()
                    .GetCommonBoundingBoxes(_uiDoc.ActiveGraphicalView)
                    .Append(viewBoundingBox)
                    .ToList()
                    .Aggregate(ExpandToContain);

                IList<XYZ> points = GetPointsFromBoundingBox(fullBoundingBox);
                Transform transform = CreateTransform(_viewDirection, _rightDirection);
                List<XYZ> transformedPoints = points.Select(transform.OfPoint).ToList();

                XYZ minPoint = GetMinPoint(transformedPoints);
                XYZ maxPoint = GetMaxPoint(transformedPoints);
                // In the view frame X runs right, Y runs up and Z points toward the viewer, so
                // this corner and maxPoint are opposite screen corners at the same nearest depth.
                XYZ corner = new XYZ(minPoint.X, minPoint.Y, maxPoint.Z);

                // The inverse of the view transform is the frame itself, which takes both corners
                // back to model coordinates.
                XYZ firstCorner = transform.Inverse.OfPoint(corner);
                XYZ secondCorner = transform.Inverse.OfPoint(maxPoint);

                uiView.ZoomAndCenterRectangle(firstCorner, secondCorner);
            }
            finally
            {
                _viewDirection = null;
                _rightDirection = null;
            }
        }

        private UIView GetUIView(UIDocument uiDoc)
        {
            return uiDoc.GetOpenUIViews().FirstOrDefault(x => x.ViewId.Equals(uiDoc.ActiveGraphicalView.Id));
        }

        private XYZ GetMaxPoint(List<XYZ> transformedPoints)
        {
            double maxX = transformedPoints.Max(s => s.X);
            double maxY = transformedPoints.Max(s => s.Y);
            double maxZ = transformedPoints.Max(s => s.Z);
            return new XYZ(maxX, maxY, maxZ);
        }

        private XYZ GetMinPoint(List<XYZ> transformedPoints)
        {
            double minX = transformedPoints.Min(s => s.X);
            double minY = transformedPoints.Min(s => s.Y);
            double minZ = transformedPoints.Min(s => s.Z);
            return new XYZ(minX, minY, minZ);
        }

        private Transform CreateTransform(XYZ viewDirection, XYZ rightDirection)
        {
            Transform transform = Transform.Identity;
            transform.BasisX = rightDirection;
            transform.BasisZ = viewDirection.Negate();
            // Z cross X gives Y in a right-handed frame, so Y points up on screen when the right
            // and view directions are perpendicular.
            transform.BasisY = viewDirection.Negate().CrossProduct(rightDirection).Normalize();
            // The frame maps view coordinates to model coordinates, and its inverse, returned
            // here, maps model points into view coordinates.
            return transform.Inverse;
        }

        private IList<XYZ> GetPointsFromBoundingBox(BoundingBoxXYZ fullBoundingBox)
        {
            // Every side is pushed out by the same table margin, which leaves space around the
            // content after the zoom.
            double minX = fullBoundingBox.Min.X - ConstantTable.GetDouble(7);
            double minY = fullBoundingBox.Min.Y - ConstantTable.GetDouble(7);
            double minZ = fullBoundingBox.Min.Z - ConstantTable.GetDouble(7);
            double maxX = fullBoundingBox.Max.X + ConstantTable.GetDouble(7);
            double maxY = fullBoundingBox.Max.Y + ConstantTable.GetDouble(7);
            double maxZ = fullBoundingBox.Max.Z + ConstantTable.GetDouble(7);

            // All eight corners are needed because, after rotation, any of them can give the
            // extreme X, Y or Z.
            return new List<XYZ>
            {
                new XYZ(minX, minY, minZ),
                new XYZ(maxX, minY, minZ),
                new XYZ(maxX, maxY, minZ),
                new XYZ(minX, maxY, minZ),
                new XYZ(minX, minY, maxZ),
                new XYZ(maxX, minY, maxZ),
                new XYZ(maxX, maxY, maxZ),
                new XYZ(minX, maxY, maxZ)
            };
        }

        /// <summary>
        /// Example: bb with Min (0,0,0) and Max (1,1,1) and other with Min (-2,0.5,0) and Max
        /// (0.5,3,1) leave bb at Min (-2,0,0) and Max (1,3,1).
        /// </summary>
        public BoundingBoxXYZ ExpandToContain(BoundingBoxXYZ bb, BoundingBoxXYZ other)
        {
            ExpandToContain(bb, other.Min);
            ExpandToContain(bb, other.Max);
            return bb;
        }

        private void ExpandToContain(BoundingBoxXYZ bb, XYZ p)
        {
            bb.Min = new XYZ(Math.Min(bb.Min.X, p.X), Math.Min(bb.Min.Y, p.Y), Math.Min(bb.Min.Z, p.Z));
            bb.Max = new XYZ(Math.Max(bb.Max.X, p.X), Math.Max(bb.Max.Y, p.Y), Math.Max(bb.Max.Z, p.Z));
        }
    }
}
