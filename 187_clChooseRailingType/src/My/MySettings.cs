using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Configuration;

namespace clChooseRailingType.My
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	internal sealed class MySettings : ApplicationSettingsBase
	{
		public static MySettings Instance
		{
			get
			{
				return MySettings.defaultInstance;
			}
		}

		public MySettings()
		{
		}

		private static MySettings defaultInstance = (MySettings)SettingsBase.Synchronized(new MySettings());
	}
}
