/*
 * Asks the user, through a Revit task dialog with translated texts, whether to rebuild the current
 * schedule or create a new one.
 */
#region Namespaces

using Autodesk.Revit.UI;
using PlantingAreaSchedule.Entities.MultilangManagerNS;

#endregion

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class PromptRebuildOrCreate : ActionPromptBase
{
    private readonly ITextTranslator _multilangManager;

    public PromptRebuildOrCreate(ITextTranslator multilangManager)
    {
        _multilangManager = multilangManager;
    }

    public ScheduleMode PromptRebuildOrCreate2()
    {
        var dialog = new TaskDialog(StringDecoder.xy(-934434803));
        var mainMessage = _multilangManager.Translate2(MultiLangKey.RebuildOrCreateScheduleMainMessage);
        var rebuildMessage = _multilangManager.Translate2(MultiLangKey.RebuildCurrentSchedule);
        var makeNewMessage = _multilangManager.Translate2(MultiLangKey.CreateNewSchedule);
        dialog.MainInstruction = mainMessage;
        dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, rebuildMessage);
        dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, makeNewMessage);
        // Only the first command link means rebuild. Any other result, including a dialog
        // dismissed without choosing a link, falls through to CreateNew.
        return dialog.Show() == TaskDialogResult.CommandLink1
            ? ScheduleMode.RebuildCurrent
            : ScheduleMode.CreateNew;
    }
}
