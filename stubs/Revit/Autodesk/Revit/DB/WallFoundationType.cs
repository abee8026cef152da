// Stand-in for the host (Revit API): the type of a wall foundation; its material and thickness are parameters.
namespace Autodesk.Revit.DB
{
    public class WallFoundationType : ElementType
    {
    }
}
