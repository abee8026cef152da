/*
 * Shows a modal Revit TaskDialog titled "Preview" with the localized invalid-isoline-sketch text
 * as its main instruction. The multi-language manager is resolved from the IoC container on every
 * call.
 */
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.PreviewChangingFailedMessageNS
{
    internal class PreviewChangingFailedMessage
        : IPreviewChangingFailedMessage
    {
        public void Post()
        {
            const string ID = "28539";

            var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();

            // Message214NewIsolineSketchIsNotValid has an empty default in MultiLangManager, so
            // without a translation the dialog shows no instruction text.
            string message = multiLangManager.GetValue(MultiLangKey.Message214NewIsolineSketchIsNotValid);

            new Autodesk.Revit.UI.TaskDialog("Preview")
            {
                MainInstruction = message,
                Id = ID
            }.Show();
        }
    }
}
