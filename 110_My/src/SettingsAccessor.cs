/*
 * Exposes the application's synchronized MySettings singleton through a static property that reads
 * the same shared instance on every access.
 */
using System.CodeDom.Compiler;
using System.ComponentModel.Design;
using System.Diagnostics;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using My;

[HideModuleName, StandardModule, DebuggerNonUserCode]
internal sealed class SettingsAccessor
{
    [HelpKeyword("My.Settings")]
    internal static MySettings AppSettings
    {
        get
        {
            return MySettings.GetInstance();
        }
    }
}
