/*
 * Outcome of a removal: delete the item, unload it, or do nothing.
 */
namespace InsertCivilData.Common
{
    internal enum RemoveAction
    {
        Delete,
        Unload,
        Nothing
    }
}
