/*
 * Asks the user how to treat points that need extrapolation, using a Revit task dialog with four
 * command links whose labels come from the multilanguage manager. The link the user clicks is
 * mapped to a NotCoverResult value. Any other way of closing the dialog maps to FailedExtrapolate.
 */
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.ExtrapolatePointsMessageNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class TopoToolsExtrapolatePointsMessage
    {
        public NotCoverResult Show()
        {
            var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();

            var dialogResult = new TaskDialog(nameof(TopoToolsExtrapolatePointsMessage))
            {
                MainInstruction = multiLangManager.GetValue(MultiLangKey.ExtrapolatePointsMessage),
            };
            
            // The order of the links sets the mapping in the switch below: links one to four give
            // Average, Horizontal, LineArc and Lowest, so changing one side means changing the
            // other.
            dialogResult.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, multiLangManager.GetValue(MultiLangKey.ExtrapolatePointsAverageBtn));
            dialogResult.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, multiLangManager.GetValue(MultiLangKey.ExtrapolatePointsHorizontalBtn));
            dialogResult.AddCommandLink(TaskDialogCommandLinkId.CommandLink3, multiLangManager.GetValue(MultiLangKey.ExtrapolatePointsLineArcBtn));
            dialogResult.AddCommandLink(TaskDialogCommandLinkId.CommandLink4, multiLangManager.GetValue(MultiLangKey.ExtrapolatePointsLowestBtn));
            dialogResult.Id = nameof(TopoToolsExtrapolatePointsMessage);

            TaskDialogResult result = dialogResult.Show();

            switch (result)
            {
                case TaskDialogResult.CommandLink1:
                    return NotCoverResult.Average;
                case TaskDialogResult.CommandLink2:
                    return NotCoverResult.Horizontal;
                case TaskDialogResult.CommandLink3:
                    return NotCoverResult.LineArc;
                case TaskDialogResult.CommandLink4:
                    return NotCoverResult.Lowest;
                // Any result other than the four links, such as closing the dialog, is reported as
                // FailedExtrapolate, so callers can treat it as no choice made.
                default:
                    return NotCoverResult.FailedExtrapolate;
            }
        }
    }
}
