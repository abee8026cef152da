/*
 * Declares four choices: Delete, DeleteCrossSections, Reload, and Nothing.
 */
namespace InsertCivilData.Common
{
    internal enum ReassignVisibilityAction
    {
        Delete,
        DeleteCrossSections,
        Reload,
        Nothing
    }
}
