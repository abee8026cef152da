// Stand-in for the host (Revit API): a placed point cloud, with its scans and their origins in model coordinates.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class PointCloudInstance : Instance
    {
        public XYZ GetScanOrigin(string scanName) => ScanOrigins[scanName];

        public IList<string> GetScans() => new List<string>(ScanOrigins.Keys);

        public Transform GetTotalTransform() => TotalTransform;

        /// <summary>Stand-in only: the scans of the cloud by name, with their origins.</summary>
        public Dictionary<string, XYZ> ScanOrigins { get; } = new Dictionary<string, XYZ>();

        /// <summary>Stand-in only: where the cloud is placed.</summary>
        public Transform TotalTransform { get; set; } = Transform.Identity;
    }
}
