/*
 * Post takes a FailureReason, returns nothing and needs no document.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.SlabShapeEditorFailedMessageNS
{
    internal interface ISlabShapeEditorFailedMessage
    {
        void Post(FailureReason failureReason);
    }
}
