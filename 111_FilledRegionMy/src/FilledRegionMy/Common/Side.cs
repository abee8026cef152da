/*
 * Names an exterior, interior or undefined side with fixed values zero to two;
 * FilledRegionTypeFactory treats every non-exterior value as interior.
 */
namespace FilledRegionMy.Common
{
    public enum Side
    {
        Exterior = 0,
        Interior = 1,
        Undefined = 2
    }
}
