/*
 * Shows a Revit TaskDialog titled "Slab shape editor" for a given FailureReason. Post gets the
 * text from GetMessage, which maps the reason to a localized message key, and then shows a modal
 * dialog with a fixed Id.
 */
using System;

using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.SlabShapeEditorFailedMessageNS
{
    internal class SlabShapeEditorFailedMessage
        : ISlabShapeEditorFailedMessage
    {

        public void Post(FailureReason failureReason)
        {
            const string ID = "6960";

            var message = GetMessage(failureReason);

            new Autodesk.Revit.UI.TaskDialog("Slab shape editor")
            {
                MainInstruction = message,
                Id = ID
            }.Show();
        }

        /// <summary>
        /// Resolves the multi-language manager on each call and picks one message key per reason.
        /// FailureReason.None, and any value without a case, returns an empty string; Post still
        /// shows the dialog in that case, with an empty main instruction.
        /// </summary>
        private string GetMessage(FailureReason failureReason)
        {
            var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();

            switch (failureReason)
            {
                case FailureReason.SlabShapeEditorFailed:
                    return multiLangManager.GetValue(MultiLangKey.Message218SlabShapeEditorFailed);

                case FailureReason.InValidSketch:
                    return multiLangManager.GetValue(MultiLangKey.Message219NewIsolineSketchIsNotValid);

                case FailureReason.None:
                default:
                    return String.Empty;
            }
        }
    }
}
