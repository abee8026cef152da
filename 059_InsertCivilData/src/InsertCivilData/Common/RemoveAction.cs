/*
 * Declares three removal choices: Delete, Unload, and Nothing.
 */
namespace InsertCivilData.Common
{
    internal enum RemoveAction
    {
        Delete,
        Unload,
        Nothing,
    }
}
