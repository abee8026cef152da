using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.PointClouds;

namespace PointCloudAnalyzer.Analysis
{
    /// <summary>
    /// Reads the points of one placed point cloud: FindPoints keeps those inside a region and hands
    /// them back in the model's coordinates.
    /// </summary>
    public class PointCloudAnalysis
    {
        /// <summary>
        /// The spacing asked of the host between the points it reads (1 cm, in feet).
        /// </summary>
        private const double AverageDistance = 0.0328084;

        public PointCloudAnalysis(PointCloudInstance pointCloudInstance)
        {
            PointCloudInstance = pointCloudInstance;
        }

        /// <summary>
        /// The points the last FindPoints found, in model coordinates.
        /// </summary>
        public List<XYZ> CloudPointsInRevitModel { get; private set; } = new List<XYZ>();

        /// <summary>
        /// The most points one query reads (the host reads at most 1,000,000).
        /// </summary>
        public int NumberOfPoints { get; set; } = 100000;

        public PointCloudInstance PointCloudInstance { get; }

        /// <summary>
        /// Reads the cloud's points inside the solid: each planar face bounds the query on its inner side,
        /// so the region is the solid's convex hull. The points are taken from the cloud's coordinates
        /// into the model's.
        /// </summary>
        public PointCloudAnalysis FindPoints(Solid region)
        {
            var planes = region.Faces.OfType<PlanarFace>().Select(face => Plane.CreateByNormalAndOrigin(face.FaceNormal.Negate(), face.Origin)).ToList();
            var filter = PointCloudFilterFactory.CreateMultiPlaneFilter(planes);
            var transform = PointCloudInstance.GetTotalTransform();

            CloudPointsInRevitModel = PointCloudInstance.GetPoints(filter, AverageDistance, NumberOfPoints)
                .Select(point => transform.OfPoint(new XYZ(point.X, point.Y, point.Z)))
                .ToList();

            return this;
        }
    }
}
