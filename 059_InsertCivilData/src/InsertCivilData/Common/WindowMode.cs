/*
 * Declares four window modes: ResetMaterials, Explode, AddNew, and ReassignVisible.
 */
namespace InsertCivilData.Common
{
    internal enum WindowMode
    {
        ResetMaterials,
        Explode,
        AddNew,
        ReassignVisible,
    }
}
