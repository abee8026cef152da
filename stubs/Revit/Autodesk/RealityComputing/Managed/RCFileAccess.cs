// Stand-in for the host (ReCap point-cloud reader): how a scan or project file is opened.
namespace Autodesk.RealityComputing.Managed
{
    public enum RCFileAccess
    {
        Read,
        ReadWrite
    }
}
