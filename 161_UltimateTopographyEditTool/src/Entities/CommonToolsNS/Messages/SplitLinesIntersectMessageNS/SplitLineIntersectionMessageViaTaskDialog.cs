/*
 * Shows the localized text for one fixed key in an OK-only task dialog instead of posting a Revit
 * failure. Init does nothing, and Post ignores the document it receives. The key is the same one
 * SpltLinesIntersectMessage registers as its failure description.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.SplitLinesIntersectMessageNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class SplitLineIntersectionMessageViaTaskDialog : ISpltLinesIntersectMessage
    {
        public void Init() { }

        public void Post(Document doc)
        {
            string mainInstruction = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.harold_d_egan_jr_PC_0060);

            TaskDialog taskDialog = new TaskDialog("User Message")
            {
                MainInstruction = mainInstruction,
                CommonButtons = TaskDialogCommonButtons.Ok
            };

            taskDialog.Show();
        }
    }
}
