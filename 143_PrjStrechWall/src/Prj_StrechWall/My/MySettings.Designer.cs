namespace Prj_StrechWall.My
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Configuration;

    [EditorBrowsable(EditorBrowsableState.Advanced), GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.8.1.0")]
    internal sealed class MySettings : ApplicationSettingsBase
    {
        private static MySettings defaultInstance = (MySettings) SettingsBase.Synchronized(new MySettings());

        public static MySettings GetInstance() =>
            defaultInstance;
    }
}
