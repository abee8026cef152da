/*
 * Asks the user, through a Revit task dialog with localized text, whether to modify the previous
 * toposolid, and reports the answer as a bool.
 */
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ModifyOrCreateNewToposolidMessageNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class ModifyOrCreateNewToposolidMessage : IModifyOrCreateNewToposolidMessage
    {
        public bool Show()
        {
            var taskDialog = new TaskDialog("Ultimate Topography Edit Tool");
            var multiLangStorage = IoCContainer.ResolveMain<IMultiLangManager>();

            taskDialog.MainInstruction = multiLangStorage.GetValue(MultiLangKey.DoYouWantModifyPreviousToposolid);
            taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, multiLangStorage.GetValue(MultiLangKey.Yes));
            taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, multiLangStorage.GetValue(MultiLangKey.No));
            // A fixed dialog id lets Revit tell this dialog apart from other task dialogs.
            taskDialog.Id = "HeightsDefinerTaskDialog";

            var taskDialogResult = taskDialog.Show();

            // Only the first command link, labelled Yes, gives true. Choosing No or closing the
            // dialog gives false.
            return taskDialogResult.Equals(TaskDialogResult.CommandLink1);
        }
    }
}
