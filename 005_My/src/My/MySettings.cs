using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace My
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.8.1.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal sealed class MySettings : ApplicationSettingsBase
    {
        private static MySettings defaultInstance = (MySettings)ApplicationSettingsBase.Synchronized(new MySettings());

        public MySettings()
        {
        }

        public static MySettings GetInstance()
        {
            return defaultInstance;
        }
    }
}

[StandardModule]
[HideModuleName]
[DebuggerNonUserCode]
internal sealed class SettingsModule
{
    [System.ComponentModel.Design.HelpKeyword("My.Settings")]
    internal static My.MySettings Settings
    {
        get
        {
            return My.MySettings.GetInstance();
        }
    }
}
