/*
 * Lists attribute value kinds, each pinned to a fixed integer code.
 */
namespace DWGR
{
    public enum AttrTypes : int
    {
        Dbl = 0,
        Str = 1,
        Int = 2,
        Length = 3,
        Area = 4,
    }
}
