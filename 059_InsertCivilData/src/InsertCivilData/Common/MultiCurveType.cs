/*
 * Declares two multi-curve kinds: Alignment and Profile.
 */
namespace InsertCivilData.Common
{
    internal enum MultiCurveType
    {
        Alignment,
        Profile,
    }
}
