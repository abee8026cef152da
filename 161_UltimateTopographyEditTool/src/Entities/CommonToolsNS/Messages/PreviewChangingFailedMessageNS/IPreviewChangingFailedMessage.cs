/*
 * Declares one parameterless Post that returns nothing.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.PreviewChangingFailedMessageNS
{
    internal interface IPreviewChangingFailedMessage
    {
        void Post();
    }
}
