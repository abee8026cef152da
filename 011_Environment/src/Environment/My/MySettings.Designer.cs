using System;
using System.CodeDom.Compiler;
using System.Configuration;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Environment.My
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.6.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal sealed class MySettings : ApplicationSettingsBase
    {
        private static MySettings defaultInstance = (MySettings)(SettingsBase.Synchronized(new MySettings()));

        public static MySettings GetInstance()
        {
            return defaultInstance;
        }
    }
}
