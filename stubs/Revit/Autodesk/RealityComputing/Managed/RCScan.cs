// Stand-in for the host (ReCap point-cloud reader): one scan; the scan file format is not read, a loaded scan has its origin at zero and no points.
using System.Collections.Generic;
using System.IO;

namespace Autodesk.RealityComputing.Managed
{
    public class RCScan
    {
        public ulong GetNumberOfPoints() => 0;

        public RCVector3d GetOrigin() => new RCVector3d();

        /// <summary>The scan's points: none, as the file format is not read.</summary>
        public List<RCPoint> GetPoints(RCPointIteratorSettings settings) => new List<RCPoint>();

        public void LoadFile(string path, RCFileAccess access)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException(path);
        }
    }
}
