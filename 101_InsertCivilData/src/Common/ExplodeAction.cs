/*
 * The user's choice for an explode: explode, explode with a view, or cancel.
 */
namespace InsertCivilData.Common
{
    internal enum ExplodeAction
    {
        Explode,
        ExplodeWithView,
        Cancel
    }
}
