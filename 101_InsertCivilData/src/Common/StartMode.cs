/*
 * How a run begins: a plain start, or a restart into materials or into adding new.
 */
namespace InsertCivilData.Common
{
    internal enum StartMode
    {
        Start,
        RestartMaterials,
        RestartAddNew
    }
}
