/*
 * Offset recomputed on each read as 0.25 / 25.4, about 0.0098.
 */
namespace PasteCurb.Common.DTOClasses
{
    public static class Tolerance
    {
        public static double CurbBaseOffset => 0.25 / 25.4;
    }
}
