/*
 * Shows a Revit task dialog that carries the localized Err003 text as its main instruction and the
 * localized error caption as its title, using a string fetched through the IoC container's
 * multi-language manager.
 */
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using MultiLan = UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS.MultiLan;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.MessageOutsideRevitBoundariesNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class MessageOutsideRevitBoundaries : IMessageOutsideRevitBoundaries
    {
        public void Post()
        {
            string message =
            IoCContainer.ResolveMain<IMultiLangManager>()
            .GetValue(MultiLangKey.Err003);

            // The fixed Id "TW_Error" names this dialog, and Show displays it modally.
            TaskDialog dialogBox = new TaskDialog(MultiLan.Error)
            {
                MainInstruction = message,
                Id = "TW_Error",
            };
            dialogBox.Show();
        }
    }
}
