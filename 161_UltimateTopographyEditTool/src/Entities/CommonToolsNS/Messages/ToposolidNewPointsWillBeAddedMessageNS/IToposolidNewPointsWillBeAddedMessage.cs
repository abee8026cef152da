/*
 * Declares a parameterless Post that returns a bool.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.ToposolidNewPointsWillBeAddedMessageNS
{
    internal interface IToposolidNewPointsWillBeAddedMessage
    {
        bool Post();
    }
}
