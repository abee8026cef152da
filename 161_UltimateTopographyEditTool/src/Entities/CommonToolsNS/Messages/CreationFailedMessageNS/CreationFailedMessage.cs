/*
 * Shows a simple Revit task dialog telling the user that creation failed, with the text looked up
 * through the multilanguage manager resolved from the main container.
 */
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CreationFailedMessageNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class CreationFailedMessage : ICreationFailedMessage
    {
        public void Post()
        {
            var message = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.CreationFailedMessage);

            // The class name serves as both the dialog title and its Id.
            var dialog = new TaskDialog(nameof(CreationFailedMessage))
            {
                MainInstruction = message,
                Id = nameof(CreationFailedMessage),
            };
            dialog.Show();
        }
    }
}
