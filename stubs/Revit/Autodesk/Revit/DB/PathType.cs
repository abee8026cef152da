// Stand-in for the host (Revit API): how a linked file's path is kept.
namespace Autodesk.Revit.DB
{
    public enum PathType
    {
        Absolute,
        Relative
    }
}
