// Stand-in for the host (Revit API): how a schema field holds its values (one, a list, or a map).
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum ContainerType
    {
        Simple = 0,
        Array = 1,
        Map = 2,
    }
}
