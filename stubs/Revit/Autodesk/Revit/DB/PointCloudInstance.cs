// Stand-in for the host (Revit API): a placed point cloud, with its points and scans: points in the cloud's own coordinates, scan origins in model coordinates.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.PointClouds;

namespace Autodesk.Revit.DB
{
    public class PointCloudInstance : Instance
    {
        /// <summary>Stand-in only: the cloud's points, placed where TotalTransform takes them (the bounding box is theirs).</summary>
        internal override IEnumerable<GeometryObject> BuildGeometry() => Points.Select(p => (GeometryObject)Point.Create(TotalTransform.OfPoint(p)));

        /// <summary>The cloud's points that pass the filter (tested where the cloud is placed), at most numPoints, in the cloud's own coordinates; the stand-in reads every point, so the average distance does not thin them.</summary>
        public PointCollection GetPoints(PointCloudFilter filter, double averageDistance, int numPoints) =>
            new PointCollection(Points.Where(p => filter == null || filter.Passes(TotalTransform.OfPoint(p))).Take(numPoints).ToList());

        public XYZ GetScanOrigin(string scanName) => ScanOrigins[scanName];

        public IList<string> GetScans() => new List<string>(ScanOrigins.Keys);

        public Transform GetTotalTransform() => TotalTransform;

        /// <summary>Stand-in only: the points of the cloud, in its own coordinates.</summary>
        public List<CloudPoint> Points { get; } = new List<CloudPoint>();

        /// <summary>Stand-in only: the scans of the cloud by name, with their origins.</summary>
        public Dictionary<string, XYZ> ScanOrigins { get; } = new Dictionary<string, XYZ>();

        /// <summary>Stand-in only: where the cloud is placed.</summary>
        public Transform TotalTransform { get; set; } = Transform.Identity;
    }
}
