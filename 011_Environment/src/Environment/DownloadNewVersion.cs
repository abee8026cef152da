/*
 * A Revit external command asks a translated yes/no question before going on. If more than one
 * process with a given name is running, it shows a form listing them. When that form is skipped or
 * returns OK, it starts the download progress display through SharedState and then closes named
 * processes. OpenSite builds an update URL from a version scraped from a page and falls back to
 * the base URL when that address fails SharedState.IsUrlOk. It then starts the URL through
 * late-bound calls on Process.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Environment
{
	[Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
	[Transaction(TransactionMode.Manual)]
	public class DownloadNewVersion : IExternalCommand
	{
		public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
		{
			Result result = Result.Succeeded;
			// Starts as OK, so when at most one matching process runs the list form is skipped and
			// the update still proceeds.
			DialogResult dialogResult = DialogResult.OK;
			DialogResult dialogResult2 = MessageBox.Show(TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483169177)), TranslationHelper.GetTranslator().Translate(StringDecoder.Decode(1483169208)), MessageBoxButtons.YesNo);
			if (dialogResult2 != DialogResult.No)
			{
				if (Process.GetProcessesByName(StringDecoder.Decode(1483169188)).Length > 1)
				{
					frmRevitProcessesList frmRevitProcessesList = new frmRevitProcessesList();
					dialogResult = frmRevitProcessesList.ShowDialog();
				}

				if (dialogResult == System.Windows.Forms.DialogResult.OK)
				{
					SharedState.ShowDownloadProgress();
					SharedState.CloseNamedProcesses();
				}
				// Every path returns Succeeded, whether the user answered No, cancelled the
				// process list, or went ahead.
				result = Result.Succeeded;
			}
			return result;
		}

		public void OpenSite()
		{
			string text = UpdateChecker2.ScrapeVersionFromPage(StringDecoder.Decode(1483169104));
			object obj;
			if (SharedState.IsUrlOk(SharedState.updateUrl + text + StringDecoder.Decode(1483169593)))
			{
				obj = new ProcessStartInfo(SharedState.updateUrl + text + StringDecoder.Decode(1483169593));
			}
			else
			{
				obj = new ProcessStartInfo(SharedState.updateUrl + StringDecoder.Decode(1483169593));
			}
			// Sets a property named by a decoded string to true on the start info, through late
			// binding.
			NewLateBinding.LateSet(obj, null, StringDecoder.Decode(1483169136), new object[1]
			{
				true
			}, null, null);
			Type typeFromHandle = typeof(Process);
			string name = StringDecoder.Decode(1483169126);
			object[] array = new object[1]
			{
				obj
			};
			object[] array2 = array;
			bool[] array3 = new bool[1]
			{
				true
			};
			bool[] array4 = array3;
			// The bool array marks the argument as by-reference, so if the call replaced it, the
			// new value is copied back into obj below.
			NewLateBinding.LateCall(null, typeFromHandle, name, array, null, null, array3, true);
			if (array4[0])
			{
				obj = RuntimeHelpers.GetObjectValue(array2[0]);
			}
		}
	}
}
