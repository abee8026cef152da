using System.CodeDom.Compiler;
using System.Configuration;
using System.ComponentModel;

namespace Cls_ChooseFamily.My
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.8.1.0")]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	internal sealed class MySettings : ApplicationSettingsBase
	{
		private static MySettings defaultInstance = (MySettings)Synchronized(new MySettings());

		public MySettings()
		{
		}

		public static MySettings GetDefaultInstance()
		{
			return defaultInstance;
		}
	}
}
