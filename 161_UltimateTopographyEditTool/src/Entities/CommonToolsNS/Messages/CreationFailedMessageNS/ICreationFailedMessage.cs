/*
 * Declares one parameterless Post that returns nothing and takes no document.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CreationFailedMessageNS
{
    internal interface ICreationFailedMessage
    {
        void Post();
    }
}
