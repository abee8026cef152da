/*
 * Exposes the application settings object through a VB-style module, returning whatever
 * MySettings.GetInstance supplies on each read.
 */
using System.ComponentModel.Design;
using System.Diagnostics;
using Environment.My;
using Microsoft.VisualBasic.CompilerServices;

[StandardModule]
[Microsoft.VisualBasic.HideModuleName, DebuggerNonUserCode]
internal sealed class SettingsModule {
	[HelpKeyword("My.Settings")]
	internal static MySettings AppSettings {
		get {
			return MySettings.GetInstance();
		}
	}
}
