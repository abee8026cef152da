/*
 * Builds a localized Revit warning dialog with OK, Cancel and one command link, shows it, and
 * returns the user's choice.
 */
using System;
using Autodesk.Revit.UI;

namespace prjUE
{
    public class UIDialog
    {
        /// <summary>
        /// Texts are looked up by key on each call, so the current language applies.
        /// </summary>
        public static TaskDialogResult GetDialogResult()
        {
            // инициирую TaskDialog
            TaskDialog mainDialog = new(MultiLangController.GetStringValueByVariableName("taskDialogWarning"))
            {
                MainContent = MultiLangController.GetStringValueByVariableName("msgPhasesAreDifferent") + System.Environment.NewLine +
                System.Environment.NewLine + MultiLangController.GetStringValueByVariableName("msgWantToContinue"),

                AllowCancellation = true,
                MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                CommonButtons = TaskDialogCommonButtons.Ok | TaskDialogCommonButtons.Cancel,
            };
            // Choosing this link returns CommandLink1 rather than Ok or Cancel, so callers must
            // test for it separately.
            mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, MultiLangController.GetStringValueByVariableName("textBehindEditLinkType"));

            // Устанавливаю кнопку по умолчанию для выбора
            mainDialog.DefaultButton = TaskDialogResult.Ok;

            // Show blocks until the dialog closes, and closing it with Escape returns Cancel.
            TaskDialogResult tResult = mainDialog.Show();

            return tResult;
        }
    }
}
