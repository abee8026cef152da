/*
 * Declares three choices: Explode, ExplodeWithView, and Cancel.
 */
namespace InsertCivilData.Common
{
    internal enum ExplodeAction
    {
        Explode,
        ExplodeWithView,
        Cancel,
    }
}
