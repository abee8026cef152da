/*
 * Asks the user, in a Revit task dialog with two localized command links, how a sketch should be
 * obtained, and maps the choice to a SketchRetrievingMethod.
 */
using UltimateTopographyEditTool.Common.EnumsNS;
using System;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.RebuildSketchMessageNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class RebuildSketchMessage : IRebuildSketchMessage
    {
        public SketchRetrievingMethod Post()
        {
            IMultiLangManager multiLang = IoCContainer.ResolveMain<IMultiLangManager>();
            TaskDialog taskDialog = new TaskDialog("UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.RebuildSketchMessageNS.RebuildSketchMessage")
            {
                MainInstruction = multiLang.GetValue(MultiLangKey.harold_d_egan_jr_PC_0055), Id = "38563"
            };
            // Only CommandLink1 is tested after Show, so the order in which these links are added
            // decides which text leads to Block.
            taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, multiLang.GetValue(MultiLangKey.harold_d_egan_jr_PC_0056));
            taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, multiLang.GetValue(MultiLangKey.harold_d_egan_jr_PC_0057));
            TaskDialogResult resultTaskDialog = taskDialog.Show();
            // The second link, or closing the dialog without choosing, falls through to Elements,
            // so the caller always gets one of the two values.
            if (resultTaskDialog.Equals(TaskDialogResult.CommandLink1))
            {
                return SketchRetrievingMethod.Block;
            }
            return SketchRetrievingMethod.Elements;
        }
    }
}
