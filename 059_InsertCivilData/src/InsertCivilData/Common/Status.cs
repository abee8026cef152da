/*
 * Declares five status values, including Deleted, Undefined, and UnLoaded.
 */
namespace InsertCivilData.Common
{
    internal enum Status
    {
        Complete,
        Incomplete,
        Deleted,
        Undefined,
        UnLoaded,
    }
}
