/*
 * Enumerates two binding kinds, instance and type, with explicit values zero and one.
 */
namespace FilledRegionMy.Common
{
    public enum BindingType
    {
        Instance = 0,
        Type = 1
    }
}
