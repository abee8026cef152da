// Stand-in for the host (ReCap point-cloud reader): one scan; the scan file format is not read, a loaded scan has its origin at zero.
using System.IO;

namespace Autodesk.RealityComputing.Managed
{
    public class RCScan
    {
        public RCVector3d GetOrigin() => new RCVector3d();

        public void LoadFile(string path, RCFileAccess access)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException(path);
        }
    }
}
