using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Configuration;
using System.Diagnostics;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

[StandardModule]
[HideModuleName]
[DebuggerNonUserCode]
internal sealed class SettingsAccess
{
	[HelpKeyword("My.Settings")]
	internal static prjAccCntrl.My.MySettings Settings
	{
		get
		{
			return prjAccCntrl.My.MySettings.GetDefault();
		}
	}
}

namespace prjAccCntrl.My
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.8.1.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	internal sealed class MySettings : ApplicationSettingsBase
	{
		private static MySettings defaultInstance = (MySettings)SettingsBase.Synchronized(new MySettings());

		public MySettings()
		{
		}

		public static MySettings GetDefault()
		{
			return defaultInstance;
		}
	}
}
