namespace My {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.8.1.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal sealed class MySettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static MySettings defaultInstance = ((MySettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new MySettings())));
        
        public MySettings() {
        }
        
        public static MySettings GetInstance() {
            return defaultInstance;
        }
    }
}

[global::Microsoft.VisualBasic.HideModuleNameAttribute()]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal static class SettingsAccessor {
    
    [global::System.ComponentModel.Design.HelpKeywordAttribute("My.Settings")]
    internal static global::My.MySettings Settings {
        get {
            return global::My.MySettings.GetInstance();
        }
    }
}
