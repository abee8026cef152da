/*
 * Asks the user how a sketch should be rebuilt, using a Revit TaskDialog with two command links,
 * and turns the choice into a SketchRetrievingMethod value. The instruction and both link labels
 * come from the multi-language manager. Show blocks until the dialog is dismissed.
 */
using System;

using Autodesk.Revit.UI;

using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.RebuildSketchMessageNS
{
    internal class RebuildSketchMessage
        : IRebuildSketchMessage
    {

        public SketchRetrievingMethod Post()
        {
            const string ID = "7115";
            var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();

            var dialog = new TaskDialog("Rebuild sketch")
            {
                MainInstruction = multiLangManager.GetValue(MultiLangKey.Message215WithoutTemplate),
                Id = ID,
            };

            // CommandLink1 carries the text of the Message216NoButtonText key and CommandLink2
            // that of Message217YesButtonText; the result check below relies on this pairing.
            dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, multiLangManager.GetValue(MultiLangKey.Message216NoButtonText));
            dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, multiLangManager.GetValue(MultiLangKey.Message217YesButtonText));

            var result = dialog.Show();

            // Only the first command link yields Plugin. The second link, and closing the dialog
            // any other way, fall through to Message.
            if (result.Equals(TaskDialogResult.CommandLink1))
            {
                return SketchRetrievingMethod.Plugin;
            }

            return SketchRetrievingMethod.Message;

        }
    }
}
