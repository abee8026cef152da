// Stand-in for ClipperLib (the old Clipper library, not served): which regions of a polygon count as filled.
namespace ClipperLib
{
    public enum PolyFillType
    {
        pftEvenOdd,
        pftNonZero,
        pftPositive,
        pftNegative
    }
}
