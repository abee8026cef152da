using Autodesk.Revit.UI;
using Converters;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ConfirmationPrompt : IEditFilter
{
    /// <summary>
    /// Returns true only when the user picks Yes. No is the default, and closing the dialog is
    /// disabled, so the user must choose an answer.
    /// </summary>
    public bool ShowApplyChangesWarning(HighlightTarget trOperation)
    {
	    string a = MessageClass(trOperation);
	    return new TaskDialog(StringResolver.Lookup2(-1193619473))
	    {
		    MainContent = a,
		    MainIcon = TaskDialogIcon.TaskDialogIconInformation,
		    CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
		    DefaultButton = TaskDialogResult.No,
		    AllowCancellation = false,
		    TitleAutoPrefix = false,
		    Id = StringResolver.Lookup2(-1193622675)
	    }.Show().Equals(TaskDialogResult.Yes);
    }
}
