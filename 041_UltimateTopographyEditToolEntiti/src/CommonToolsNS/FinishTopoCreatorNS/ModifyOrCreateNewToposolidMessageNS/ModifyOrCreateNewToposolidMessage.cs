/*
 * Shows a Revit TaskDialog asking whether to delete the initial toposolid or modify it, with every
 * text taken from the multi-language manager resolved from the IoC container. It returns true only
 * when the first command link, delete, is chosen.
 */
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ModifyOrCreateNewToposolidMessageNS
{
    internal class ModifyOrCreateNewToposolidMessage : IModifyOrCreateNewToposolidMessage
    {
        public bool Show()
        {
            var td = new TaskDialog("Deleting manage") {};
            var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
            
            td.MainInstruction = multiLangManager.GetValue(MultiLangKey.KEY_SHOULD_DELETE_INITIAL_TOPO);
            td.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, multiLangManager.GetValue(MultiLangKey.KEY_DELETE_INITIAL_TOPO));
            td.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, multiLangManager.GetValue(MultiLangKey.KEY_MODIFY_INITIAL_TOPO));
            // The fixed Id gives Revit a stable identity for this dialog.
            td.Id = "Ql_DeleteInitialTopoWhenCreatingNewTopo";
            var result = td.Show();
            // Closing or cancelling the dialog gives a result other than CommandLink1, so it
            // returns false.
            return result.Equals(TaskDialogResult.CommandLink1);
        }
    }
}
