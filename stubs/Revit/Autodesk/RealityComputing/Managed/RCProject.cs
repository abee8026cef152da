// Stand-in for the host (ReCap point-cloud reader): a project of scans; the project file format is not read, a loaded project holds no scans.
using System.Collections.Generic;
using System.IO;

namespace Autodesk.RealityComputing.Managed
{
    public class RCProject
    {
        private readonly List<RCScan> _scans = new List<RCScan>();

        public ulong GetNumberOfPoints() => 0;

        public int GetNumberOfScans() => _scans.Count;

        /// <summary>The project's points: none, as the file format is not read.</summary>
        public List<RCPoint> GetPoints(RCPointIteratorSettings settings) => new List<RCPoint>();

        public RCScan GetScanAt(int index) => _scans[index];

        public void LoadFromFile(string path, RCFileAccess access, RCProjectUserEdits userEdits)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException(path);
        }
    }
}
