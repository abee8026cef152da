/*
 * Shows a task dialog whose text depends on the FailureReason passed to Post. GetMessage turns the
 * reason into localized text, and Post displays it under a fixed title and Id.
 */
using UltimateTopographyEditTool.Common.EnumsNS;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.SlabShapeEditorFailedMessageNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class SlabShapeEditorFailedMessage : ISlabShapeEditorFailedMessage
    {
        public void Post(FailureReason failureReason)
        {
            string message = GetMessage(failureReason);
            TaskDialog taskDialog = new TaskDialog("UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.SlabShapeEditorFailedMessageNS.SlabShapeEditorFailedMessage")
            {
                MainInstruction = message, Id = "38578"
            };

            taskDialog.Show();
        }

        private string GetMessage(FailureReason failureReason)
        {
            // Resolved on every call rather than cached in a field.
            IMultiLangManager multiLang = IoCContainer.ResolveMain<IMultiLangManager>();
            // SlabShapeEditorFailed and InValidSketch each map to their own key; None and any
            // other value give an empty string. Post still shows the dialog in that case, with no
            // main instruction.
            switch (failureReason)
            {
                case FailureReason.SlabShapeEditorFailed:
                    return multiLang.GetValue(MultiLangKey.harold_d_egan_jr_PC_0058);
                case FailureReason.InValidSketch:
                    return multiLang.GetValue(MultiLangKey.harold_d_egan_jr_PC_0059);
                case FailureReason.None:
                    return string.Empty;
                default:
                    return string.Empty;
            }
        }
    }
}
