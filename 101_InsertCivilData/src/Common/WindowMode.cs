/*
 * Modes a window opens in: reset materials, explode, add new, or reassign visibility.
 */
namespace InsertCivilData.Common
{
    internal enum WindowMode
    {
        ResetMaterials,
        Explode,
        AddNew,
        ReassignVisible
    }
}
