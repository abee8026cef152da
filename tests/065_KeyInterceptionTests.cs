using System.Diagnostics;
using System.Linq;
using AutoHotkey.Interop;
using Xunit;

namespace EnvLoader.Tests
{
    public class KeyInterceptionTests
    {
        private static string[] ScriptsAfter(int before) => AutoHotkeyEngine.Instance.LoadedScripts.Skip(before).ToArray();

        [Fact]
        public void InitLoadsTheWindowsConfigThenDisableAndEnableLoadTheirScriptsOncePerChange()
        {
            var keys = KeyInterception.KeyInterception.GetInstance();
            int before = AutoHotkeyEngine.Instance.LoadedScripts.Count;
            string handle = Process.GetCurrentProcess().MainWindowHandle.ToString("X").ToLower();

            keys.Init();
            keys.Enable();   // already on after Init: nothing more is loaded
            keys.Disable();
            keys.Disable();  // already off
            keys.Enable();

            string[] scripts = ScriptsAfter(before);
            Assert.Equal(3, scripts.Length);
            Assert.StartsWith("#Include hotkeys/Config", scripts[0]);
            Assert.EndsWith(handle + ".ahk", scripts[0]);
            Assert.Equal("#Include hotkeys/Disable.ahk", scripts[1]);
            Assert.Equal("#Include hotkeys/Enable.ahk", scripts[2]);
        }
    }
}
