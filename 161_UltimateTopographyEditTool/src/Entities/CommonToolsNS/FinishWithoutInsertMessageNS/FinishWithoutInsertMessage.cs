/*
 * Asks the user, through a Revit warning task dialog with Yes and No buttons, whether to go on,
 * with localized message text chosen by whether the highlighted element type is a point or a line,
 * and returns true only when Yes is pressed.
 */
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishWithoutInsertMessageNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class FinishWithoutInsertMessage : IFinishWithoutInsertMessage
    {
        /// <inheritdoc />
        public bool ShowMessage(TopoHighlightedElementType type)
        {
            var text = GetText(type);
            var taskDialog = new TaskDialog("Внимание!")
            {
                MainContent = text,
                MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
                DefaultButton = TaskDialogResult.No,
                AllowCancellation = true,
                TitleAutoPrefix = true,
                Id = "D90E37FC-9970-4EBE-9891-CE27A768099F"
            };
            var result = taskDialog.Show();

            // Any result other than Yes gives false, including the Cancel result from closing the
            // dialog, which AllowCancellation permits.
            var isOk = result.Equals(TaskDialogResult.Yes);
            return isOk;
        }

        private string GetText(TopoHighlightedElementType type)
        {
            // The language manager is resolved from the container on each call.
            var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
            if (type == TopoHighlightedElementType.Point)
            {
                return multiLangManager.GetValue(MultiLangKey.PointConnectingErrorMessage);
            }

            if (type == TopoHighlightedElementType.Line)
            {
                return multiLangManager.GetValue(MultiLangKey.CreaseConnectingErrorMessage);
            }

            // Any other type, such as Invalid, gives empty message text, yet the dialog is still
            // shown.
            return string.Empty;
        }


    }
}
