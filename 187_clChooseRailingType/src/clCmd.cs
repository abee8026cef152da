/*
 * Revit external command that runs two license calls, then opens the railing-type choice dialog
 * for the active document and reports success once that modal dialog closes.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CheckMulti;

namespace clChooseRailingType
{
	[Regeneration(RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class clCmd : IExternalCommand
	{
		public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
		{
			license.License.fastCheck();
			ClCheckMulti c_Multi = new ClCheckMulti();
			// Hands the two callbacks of one ClCheckMulti instance to the license check.
			license.License.CheckMulti(new Action(c_Multi.Onn), new Action(c_Multi.Off));
			frmChooseRailing frmChooseRailing = new frmChooseRailing(revit.Application.ActiveUIDocument.Document);
			frmChooseRailing.ShowDialog();
			return Result.Succeeded;
		}
	}
}
