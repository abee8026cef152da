namespace EnvFtt
{
    namespace My
    {

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0"), global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal sealed class MySettings : global::System.Configuration.ApplicationSettingsBase
        {
            private static MySettings defaultInstance = ((MySettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new MySettings())));

            public static MySettings Default
            {
                get
                {
                    return defaultInstance;
                }
            }
        }
    }

    namespace My
    {

        [global::Microsoft.VisualBasic.HideModuleName(), global::System.Diagnostics.DebuggerNonUserCode(), global::System.Runtime.CompilerServices.CompilerGenerated()]
        internal sealed class MySettingsProperty
        {
            [global::System.ComponentModel.Design.HelpKeywordAttribute("My.Settings")]
            internal static global::EnvFtt.My.MySettings Settings
            {
                get
                {
                    return global::EnvFtt.My.MySettings.Default;
                }
            }
        }
    }
}
