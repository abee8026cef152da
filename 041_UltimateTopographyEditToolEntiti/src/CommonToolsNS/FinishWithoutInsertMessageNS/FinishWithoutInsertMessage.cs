/*
 * Asks the user, in a Revit task dialog with Yes and No buttons, the finishing question that fits
 * the kind of highlighted element, and reports whether Yes was chosen. The question text comes
 * from the multilanguage manager, keyed by whether the elements are points or lines.
 */
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishWithoutInsertMessageNS
{
    internal class FinishWithoutInsertMessage : IFinishWithoutInsertMessage
    {
        public bool ShowMessage(TopoHighlightedElementType type)
        {
            var text = GetText(type);
            var dialog = new Autodesk.Revit.UI.TaskDialog("UltimateTopographyEditTool")
            {
                MainContent = text,
                MainIcon = Autodesk.Revit.UI.TaskDialogIcon.TaskDialogIconShield,
                CommonButtons = Autodesk.Revit.UI.TaskDialogCommonButtons.Yes | Autodesk.Revit.UI.TaskDialogCommonButtons.No,
                DefaultButton = Autodesk.Revit.UI.TaskDialogResult.Yes,
                AllowCancellation = false,
                TitleAutoPrefix = false,
                Id = "UltimateTopographyEditTool_1399"
            };
            // Cancellation is disabled, so the dialog closes only through Yes or No; only Yes
            // gives true.
            return dialog.Show().Equals(Autodesk.Revit.UI.TaskDialogResult.Yes);
        }

        private string GetText(TopoHighlightedElementType type)
        {
            var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
            // Any type other than Point or Line, such as Invalid, gets an empty string, and the
            // dialog then shows no question.
            return type switch
            {
                TopoHighlightedElementType.Point => multiLangManager.GetValue(MultiLangKey.InsertEndDialogQuestionPoints),
                TopoHighlightedElementType.Line => multiLangManager.GetValue(MultiLangKey.InsertEndDialogQuestionLines),
                _ => string.Empty
            };
        }
    }
}
