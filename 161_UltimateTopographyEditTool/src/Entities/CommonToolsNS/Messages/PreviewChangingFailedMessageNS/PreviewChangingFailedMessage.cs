/*
 * Shows a Revit task dialog whose main instruction is the localized text for one fixed key, under
 * a fixed title and Id; Post returns nothing and ignores which button closes the dialog.
 */
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.PreviewChangingFailedMessageNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class PreviewChangingFailedMessage : IPreviewChangingFailedMessage
    {
        public void Post()
        {
            // Becomes an empty string when the key has neither a translation nor a default.
            string mainInstruction = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.harold_d_egan_jr_PC_0054);

            var taskDialog = new Autodesk.Revit.UI.TaskDialog("UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.PreviewChangingFailedMessageNS.PreviewChangingFailedMessage")
            {
                MainInstruction = mainInstruction, Id = "38542"
            };

            taskDialog.Show();
        }
    }
}
