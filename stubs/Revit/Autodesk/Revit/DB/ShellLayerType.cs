// Stand-in for the host (Revit API): the side of a wall.
namespace Autodesk.Revit.DB
{
    public enum ShellLayerType
    {
        Exterior,
        Interior
    }
}
