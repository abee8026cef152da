/*
 * Declares one parameterless bool query, IsLogging.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RegeditManagerNS
{
    internal interface IRegeditManager
    {
        bool IsLogging();
    }
}
