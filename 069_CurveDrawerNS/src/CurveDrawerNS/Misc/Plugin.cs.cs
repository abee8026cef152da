/*
 * Names three plugins with implicit values 0, 1 and 2, in order.
 */
namespace CurveDrawerNS.Misc
{
    public enum Plugin
    {
        Ultimate,
        AlignmentTools,
        LineScatter
    }
}
