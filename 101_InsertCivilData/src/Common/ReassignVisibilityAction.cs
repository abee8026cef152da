/*
 * Outcomes of reassigning visibility: delete, delete cross sections, reload, or nothing.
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
