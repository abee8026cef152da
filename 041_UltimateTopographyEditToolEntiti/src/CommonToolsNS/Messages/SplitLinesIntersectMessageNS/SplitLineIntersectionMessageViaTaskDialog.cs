/*
 * Shows the localized split-lines message as a modal Revit TaskDialog with only a Cancel button.
 * It implements the same interface as SpltLinesIntersectMessage, which reports the message as a
 * document failure instead.
 */
using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.SplitLinesIntersectMessageNS
{
    internal class SplitLineIntersectionMessageViaTaskDialog
        : ISpltLinesIntersectMessage
    {
        /// <summary>
        /// This variant needs nothing registered before Post, so Init returns at once.
        /// </summary>
        public void Init()
        {
            return;
        }

        public void Post(Document doc)
        {
            var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();

            var message = multiLangManager.GetValue(MultiLangKey.Message220SplitIntersectedSplitLinesBeforeProceeding);

            var result = new Autodesk.Revit.UI.TaskDialog("Split lines")
            {
                MainInstruction = message,
                CommonButtons = Autodesk.Revit.UI.TaskDialogCommonButtons.Cancel
            }.Show();
        }
    }
}
