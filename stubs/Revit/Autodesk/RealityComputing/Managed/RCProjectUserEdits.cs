// Stand-in for the host (ReCap point-cloud reader): whether a project's user edits are read.
namespace Autodesk.RealityComputing.Managed
{
    public enum RCProjectUserEdits
    {
        Read,
        Ignore
    }
}
