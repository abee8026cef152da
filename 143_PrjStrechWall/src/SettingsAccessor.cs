/*
 * Exposes MySettings.GetInstance as a static Settings property, calling it again on every read
 * rather than caching a reference.
 */
using Prj_StrechWall.My;
using System.ComponentModel.Design;
using System.Diagnostics;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

[StandardModule, HideModuleName, DebuggerNonUserCode]
internal sealed class SettingsAccessor
{
    // Properties
    [HelpKeyword("My.Settings")]
    internal static MySettings Settings
    {
        get {
            return MySettings.GetInstance();
        }
    }
}
