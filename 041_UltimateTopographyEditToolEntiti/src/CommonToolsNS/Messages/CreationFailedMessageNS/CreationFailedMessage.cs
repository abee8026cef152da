/*
 * Shows a Revit task dialog whose main text is the localized creation-error message from the
 * multi-language manager, which is resolved through the IoC container.
 */
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CreationFailedMessageNS;

internal class CreationFailedMessage : ICreationFailedMessage
{
    public void Post()
    {
        var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();

        var creationErrorMsg = multiLangManager.GetValue(MultiLangKey.CreationErrorMassage);

        new TaskDialog("Revit")
        {
            MainInstruction = creationErrorMsg,
            Id = "0008_26"
        }.Show();
    }
}
