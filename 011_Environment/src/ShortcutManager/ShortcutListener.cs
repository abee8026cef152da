using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Autodesk.Revit.UI;

namespace ShortcutManager.Entities.ShortcutListenerNS
{
    /// <summary>
    /// Follows the letters typed in the host (a low-level keyboard hook, while registered and
    /// enabled) and, when the last letters typed are the shortcut of a command in the user's
    /// keyboard shortcuts file of the running version, raises that command's name. Two letters
    /// more than a second apart start a new shortcut.
    /// </summary>
    internal sealed class ShortcutListener : IShortcutListener
    {
        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x0100;

        private delegate IntPtr HookProcedure(int code, IntPtr wParam, IntPtr lParam);

        private readonly Dictionary<string, List<string>> _shortcutsByCommand = new Dictionary<string, List<string>>();
        private HookProcedure _procedure;
        private IntPtr _hook = IntPtr.Zero;
        private bool _enabled = true;
        private string _typed = string.Empty;
        private DateTime _lastKey;

        public event Action<string> ShortcutWasSent;

        /// <summary>
        /// Reads the shortcuts of the running version from the user's shortcuts file (none when it
        /// is missing).
        /// </summary>
        public void Init(UIApplication uiApplication)
        {
            var version = uiApplication.Application.VersionNumber;
            var path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Autodesk", "Revit", "Autodesk Revit " + version, "KeyboardShortcuts.xml");
            Load(path);
        }

        /// <summary>
        /// Takes the shortcuts of a shortcuts file: each ShortcutItem's CommandName with its
        /// Shortcuts (several parted by '#').
        /// </summary>
        internal void Load(string path)
        {
            _shortcutsByCommand.Clear();
            if (!File.Exists(path)) return;
            foreach (var item in XDocument.Load(path).Descendants("ShortcutItem"))
            {
                var name = (string)item.Attribute("CommandName");
                var shortcuts = (string)item.Attribute("Shortcuts");
                if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(shortcuts)) continue;
                _shortcutsByCommand[name] = shortcuts.Split('#').Where(x => x.Length > 0).ToList();
            }
        }

        public void Register()
        {
            if (_hook != IntPtr.Zero) return;
            _procedure = OnHook;
            _hook = SetWindowsHookEx(WH_KEYBOARD_LL, _procedure, IntPtr.Zero, 0);
        }

        public void Unregister()
        {
            if (_hook == IntPtr.Zero) return;
            UnhookWindowsHookEx(_hook);
            _hook = IntPtr.Zero;
        }

        public void Enable() => _enabled = true;

        public void Disable() => _enabled = false;

        public IList<string> GetShortcuts(string commandName)
        {
            return _shortcutsByCommand.TryGetValue(commandName, out var shortcuts) ? shortcuts : new List<string>();
        }

        /// <summary>
        /// One typed letter: added to the letters typed within the last second; a command whose
        /// shortcut the letters end with is raised, and the letters start again.
        /// </summary>
        internal void OnKey(char letter, DateTime time)
        {
            if (!_enabled) return;
            if (time - _lastKey > TimeSpan.FromSeconds(1)) _typed = string.Empty;
            _lastKey = time;
            _typed += char.ToUpperInvariant(letter);
            var match = _shortcutsByCommand.FirstOrDefault(x => x.Value.Any(s => _typed.EndsWith(s, StringComparison.OrdinalIgnoreCase)));
            if (match.Key == null) return;
            _typed = string.Empty;
            ShortcutWasSent?.Invoke(match.Key);
        }

        private IntPtr OnHook(int code, IntPtr wParam, IntPtr lParam)
        {
            if (code >= 0 && (int)wParam == WM_KEYDOWN)
            {
                int key = Marshal.ReadInt32(lParam);
                if ((key >= 'A' && key <= 'Z') || (key >= '0' && key <= '9')) OnKey((char)key, DateTime.Now);
            }
            return CallNextHookEx(_hook, code, wParam, lParam);
        }

        [DllImport("User32.dll", EntryPoint = "SetWindowsHookExW")]
        private static extern IntPtr SetWindowsHookEx(int hookId, HookProcedure procedure, IntPtr module, uint threadId);

        [DllImport("User32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hook);

        [DllImport("User32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hook, int code, IntPtr wParam, IntPtr lParam);
    }
}
