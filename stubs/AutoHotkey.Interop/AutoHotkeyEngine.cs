// Stand-in for AutoHotkey.Interop: the AutoHotkey engine (a native script host) can't run here, so it loads no
// hotkeys; it records, in order, every script it is handed.
using System.Collections.Generic;

namespace AutoHotkey.Interop
{
    public class AutoHotkeyEngine
    {
        private static AutoHotkeyEngine _instance;

        private readonly List<string> _loadedScripts = new List<string>();

        public static AutoHotkeyEngine Instance => _instance ?? (_instance = new AutoHotkeyEngine());

        /// <summary>The scripts handed to <see cref="LoadScript"/>, oldest first.</summary>
        public IReadOnlyList<string> LoadedScripts => _loadedScripts;

        public void LoadScript(string scriptCode)
        {
            _loadedScripts.Add(scriptCode);
        }
    }
}
