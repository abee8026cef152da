/*
 * Parent element kinds; their numeric values are what storage persists, with Undefined meaning
 * none.
 */
namespace FilledRegionMy.Common
{
    public enum ParentType
    {
        Floor = 0,
        Topo = 1,
        Toposolid = 2,
        Wall = 3,
        Material = 4,
        Undefined = 5
    }
}
