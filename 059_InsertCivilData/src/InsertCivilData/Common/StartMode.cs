/*
 * Declares four start modes: Start, RestartMaterials, RestartAddNew, and Reload.
 */
namespace InsertCivilData.Common
{
    internal enum StartMode
    {
        Start,
        RestartMaterials,
        RestartAddNew,
        Reload,
    }
}
