/*
 * Revit external command that hands off to RunLicenseCheck, which branches on the license state
 * and the shared checkCount. With an "AC" license, the first run asks for confirmation and
 * activates an inactive license on a worker task. Later runs only show a limitation notice, and
 * other license types succeed without doing anything.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CheckMulti;
using license;
using Microsoft.VisualBasic.CompilerServices;

namespace prjAccCntrl
{
	[Transaction(TransactionMode.Manual)]
	[Regeneration(RegenerationOption.Manual)]
	public class clAccCntrl : IExternalCommand
	{
		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			return LicenseCheckCommand.RunLicenseCheck(commandData);
		}
	}
}

[StandardModule]
internal sealed class LicenseCheckCommand
{
	/// <summary>
	/// Shared run counter, raised here after activation and also by FriendsForm.KickFriend. Any
	/// nonzero value sends "AC" licenses to the limitation message.
	/// </summary>
	public static int checkCount = 0;

	public static Result RunLicenseCheck(ExternalCommandData commandData)
	{
		UIDocument activeUIDocument = commandData.Application.ActiveUIDocument;
		_ = activeUIDocument.Document;
		commandData.Application.GetRibbonPanels("prjAccCntrl");
		License.ExportState state = License.GetState();
		System.Threading.Tasks.Task<int> task;

		checked
		{
			// The count and type checks must both hold before the dialog appears; any answer other
			// than Yes cancels the command.
			if (checkCount == 0 & Operators.CompareString(state.licenseType, "AC", TextCompare: false) == 0 && TaskDialog.Show(Translation.GetTranslator().Translate("Ready?"), Translation.GetTranslator().Translate("I want to wake up the video output device!"), TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No) != TaskDialogResult.Yes)
			{
				return Result.Cancelled;
			}
			if (checkCount > 0 & Operators.CompareString(state.licenseType, "AC", TextCompare: false) == 0)
			{
				TaskDialog.Show(Translation.GetTranslator().Translate("License limitation"), Translation.GetTranslator().Translate("Free license has limitation (one simultaneous task only)!"));
				return Result.Succeeded;
			}
			if (!state.isActive & checkCount == 0 & Operators.CompareString(state.licenseType, "AC", TextCompare: false) == 0)
			{
				// Start followed by Wait runs activation on another thread but blocks the caller
				// until it finishes; the returned value is ignored.
				task = new System.Threading.Tasks.Task<int>(() => License.activateMe(null));
				task.Start();
				task.Wait();
				_ = task.Result;
				checkCount++;
				new clCheck(commandData.Application, "DeviceListUpdate");
			}
			return Result.Succeeded;
		}
	}
}
