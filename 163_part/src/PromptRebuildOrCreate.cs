#region Namespaces

using Autodesk.Revit.UI;
using PlantingAreaSchedule.Entities.MultilangManagerNS;

#endregion

internal sealed class PromptRebuildOrCreate : ActionPromptBase
{
    private readonly ILocalizer _multilangManager;

    public PromptRebuildOrCreate(ILocalizer multilangManager)
    {
        _multilangManager = multilangManager;
    }

    /// <summary>
    /// Any result other than the first command link counts as CreateNew, and that includes closing
    /// the dialog.
    /// </summary>
    public ScheduleAction PromptRebuildOrCreate2()
    {
        // The dialog is built again on each call. Messages come from the localizer, and the title
        // is passed straight to TaskDialog.
        var dialog = new TaskDialog(StringDecoder.xy(-934434803));
        var mainMessage = _multilangManager.__n55be8d12a9a127732a493747(MultiLangKey.RebuildOrCreateScheduleMainMessage);
        var rebuildMessage = _multilangManager.__n55be8d12a9a127732a493747(MultiLangKey.RebuildCurrentSchedule);
        var makeNewMessage = _multilangManager.__n55be8d12a9a127732a493747(MultiLangKey.CreateNewSchedule);
        dialog.MainInstruction = mainMessage;
        dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, rebuildMessage);
        dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, makeNewMessage);
        return dialog.Show() == TaskDialogResult.CommandLink1
            ? ScheduleAction.RebuildCurrent
            : ScheduleAction.CreateNew;
    }
}
