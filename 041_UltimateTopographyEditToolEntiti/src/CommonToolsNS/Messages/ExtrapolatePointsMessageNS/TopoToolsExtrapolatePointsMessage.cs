/*
 * Asks the user how points that are not covered should be handled and turns the answer into a
 * NotCoverResult. A Revit task dialog offers four command links, each labeled with localized text
 * from the multi-language manager. Links one to three select inside, outside or overall points,
 * while link four or dismissing the dialog gives Cancel.
 */
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.ExtrapolatePointsMessageNS;

internal class TopoToolsExtrapolatePointsMessage
{
    public NotCoverResult Show()
    {
        var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();

        var taskDialog = new TaskDialog("Topography")
        {
            MainInstruction = multiLangManager.GetValue(MultiLangKey.MassageForExtrapolatePoints_Title),
        };

        // Link ids are tied to the switch cases below, so changing the id or order of a link here
        // requires changing its case as well.
        taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, multiLangManager.GetValue(MultiLangKey.MassageForExtrapolatePoints_CommandLink1));
        taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, multiLangManager.GetValue(MultiLangKey.MassageForExtrapolatePoints_CommandLink2));
        taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink3, multiLangManager.GetValue(MultiLangKey.MassageForExtrapolatePoints_CommandLink3));
        taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink4, multiLangManager.GetValue(MultiLangKey.MassageForExtrapolatePoints_CommandLink4));
        
        taskDialog.Id = "TopoToolsExtrapolatePoints";

        var taskDialogResult = taskDialog.Show();

        // Each link maps to one result in the order added. Closing the dialog without choosing a
        // link yields Cancel.
        switch (taskDialogResult)
        {
            case TaskDialogResult.CommandLink1:
                return NotCoverResult.InsidePoints;
            case TaskDialogResult.CommandLink2:
                return NotCoverResult.OutsidePoints;
            case TaskDialogResult.CommandLink3:
                return NotCoverResult.OveralPoints;
            case TaskDialogResult.CommandLink4:
            case TaskDialogResult.Cancel:
            case TaskDialogResult.Close:
                return NotCoverResult.Cancel;
            // Any other dialog result falls back to RandomPoints; none of the four links added
            // here leads to it.
            default:
                return NotCoverResult.RandomPoints;
        }
    }
}
