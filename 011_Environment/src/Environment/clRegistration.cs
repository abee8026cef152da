/*
 * Revit external command that constructs clCheck, then shows the registration dialog built from
 * the current license state and positioned by WindowLocationProvider. Static helpers Version and
 * Path describe the assembly that contains clEnvironment.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using license;
using Newtonsoft.Json;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Diagnostics;
using System.Windows;
using Application = Autodesk.Revit.ApplicationServices.Application;

using WindowLocationProviderNS;
using CheckMulti;

namespace Environment
{
	[Transaction(TransactionMode.Manual)]
	[Regeneration(RegenerationOption.Manual)]
	public class clRegistration : IExternalCommand
	{
		private UIApplication uiApplication;

		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			uiApplication = commandData.Application;
			var clCheck = new clCheck( commandData.Application, System.Reflection.Assembly.GetExecutingAssembly().Location);
			ShowForm(uiApplication);
			return Result.Succeeded;
		}

		public static void ShowForm(UIApplication App)
		{
			license.License.ExportState state = license.License.GetState();
			// A non-null state is required, since its fields are read directly; non-short-circuit
			// | and & evaluate every operand.
			if (state.isTrial | (!state.isLicense & !state.isTrial))
			{
				frmRegistration2 frm = new frmRegistration2(state, App);
				frm.Location = WindowLocationProvider.GetLocationPoint(App);
				// ShowDialog is modal, so Execute returns Succeeded only after the user closes the
				// dialog.
				frm.ShowDialog();
			}
			else
			{
				frmRegistration2 frm = new frmRegistration2(state, App);
				frm.Location = WindowLocationProvider.GetLocationPoint(App);
				frm.ShowDialog();
			}
		}

		public static string Version()
		{
			string result;
			try
			{
				result = FileVersionInfo.GetVersionInfo(typeof(clEnvironment).Assembly.Location).ProductVersion;
			}
			catch (Exception projectError)
			{
				// SetProjectError and ClearProjectError update the Visual Basic Err object; any
				// failure yields an empty version string.
				Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(projectError);
				result = string.Empty;
				Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
			}
			return result;
		}

		public static string Path()
		{
			// Replace removes every occurrence of the given string from the location, not only a
			// trailing one.
			return typeof(clEnvironment).Assembly.Location.Replace(StringDecoder.jb(1483168793), string.Empty);
		}
	}
}
