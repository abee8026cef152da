/*
 * Whether a multi-curve describes an alignment or a profile.
 */
namespace InsertCivilData.Common
{
    internal enum MultiCurveType
    {
        Alignment,
        Profile
    }
}
