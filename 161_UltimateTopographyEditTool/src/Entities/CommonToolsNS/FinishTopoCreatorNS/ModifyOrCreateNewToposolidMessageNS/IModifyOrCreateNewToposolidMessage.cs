/*
 * Has a parameterless Show call that returns a bool.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ModifyOrCreateNewToposolidMessageNS
{
    internal interface IModifyOrCreateNewToposolidMessage
    {
        bool Show ();
    }
}
