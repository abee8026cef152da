using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;

namespace ShortcutManager.Entities.ShortcutListenerNS
{
    /// <summary>
    /// Tells which of the host's keyboard shortcuts the user types while a tool runs (ShortcutListener).
    /// </summary>
    internal interface IShortcutListener
    {
        event Action<string> ShortcutWasSent;

        void Init(UIApplication uiApplication);

        void Register();

        void Unregister();

        void Enable();

        void Disable();

        IList<string> GetShortcuts(string commandName);
    }
}
