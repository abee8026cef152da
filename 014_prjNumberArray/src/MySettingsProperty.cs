/*
 * Gives static access to the settings object returned by MySettings.GetDefaultInstance, fetched
 * again on every read of AppSettings.
 */
using System.ComponentModel.Design;
using System.Diagnostics;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using prjNumberArray.My;

[StandardModule]
[HideModuleName]
[DebuggerNonUserCode]
internal sealed class MySettingsProperty
{
	[HelpKeyword("My.Settings")]
	internal static MySettings AppSettings => MySettings.GetDefaultInstance();
}
