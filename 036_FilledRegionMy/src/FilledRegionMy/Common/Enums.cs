/*
 * Enumerations for the side of a layer, the kind of parent element and the parameter binding
 * scope.
 */
using Autodesk.Revit.DB;


namespace FilledRegionMy.Common
{
    public enum Side
    {
        Exterior,
        Interior,
        Undefined
    }
    public enum ParentType
    {
        Floor,
        Topo,
        Toposolid,
        Wall,
        Material,
        Undefined
    }
    public enum BindingType
    {
        Instance,
        Type
    }
}
