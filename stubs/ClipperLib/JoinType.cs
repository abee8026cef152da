// Stand-in for ClipperLib (the old Clipper library, not served): how an offset polygon's corners are joined.
namespace ClipperLib
{
    public enum JoinType
    {
        jtSquare,
        jtRound,
        jtMiter
    }
}
