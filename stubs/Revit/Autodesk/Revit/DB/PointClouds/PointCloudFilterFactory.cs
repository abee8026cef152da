// Stand-in for the host (Revit API): makes point cloud filters.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.PointClouds
{
    public static class PointCloudFilterFactory
    {
        /// <summary>A filter that passes the points on the inner side of all the planes.</summary>
        public static PointCloudFilter CreateMultiPlaneFilter(IList<Plane> planes) => new PointCloudFilter(planes);
    }
}
