/*
 * Asks the user to choose between a rebuild option and an exclude option, using localized texts
 * from the container's ILocalizer in a task dialog with two command links. Only choosing the first
 * link, rebuild, returns FloorMode.Ok. The exclude link, closing the dialog, or any other result
 * returns FloorMode.UserAbort.
 */
using Autodesk.Revit.UI;
using FloorToToposolidConverter.Entities.MultilangManagerNS;
using FloorToToposolidConverter.IoC;

internal sealed class RebuildSketchDialogPresenter:IRuleFactory {
    public FloorMode GetFloorMode() {
        ILocalizer localizer=IoCContainer.MainResolve<ILocalizer>();
        string mainText=localizer.Translate2(MultiLangKey.MsgRebuildSketchMessageMain);
        string rebuildText=localizer.Translate2(MultiLangKey.MsgRebuildSketchMessageRebuild);
        string excludeText=localizer.Translate2(MultiLangKey.MsgRebuildSketchMessageExclude);
        var dialog=new TaskDialog(StringResources.pw(1176461947)) {
                                                                      MainInstruction=mainText
                                                                  };
        dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1,rebuildText);
        dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2,excludeText);

        if(!dialog.Show().Equals(TaskDialogResult.CommandLink1)) {
            return FloorMode.UserAbort;
        }

        return FloorMode.Ok;
    }
}
