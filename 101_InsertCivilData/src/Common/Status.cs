/*
 * Element states: complete, incomplete, deleted, undefined, or unloaded.
 */
namespace InsertCivilData.Common
{
    internal enum Status
    {
        Complete,
        Incomplete,
        Deleted,
        Undefined,
        UnLoaded
    }
}
