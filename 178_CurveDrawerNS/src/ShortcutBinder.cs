/*
 * Relays shortcut strings from a shared shortcut listener to the handlers added through
 * Load(Action<string>) and forwards register and enable calls to that listener. Until
 * Load(UIApplication) creates the listener, the listener calls do nothing and shortcut lookups
 * return an empty list.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using ShortcutManager.ShortcutOrganiserNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class ShortcutBinder : ILocalizedStrings
{
    private ShortcutManager.Entities.ShortcutListenerNS.IShortcutListener shortcutListener;
    private Action<string> shortcutReceived;

    public void Load(Action<string> handler)
    {
        shortcutReceived += handler;
    }

    public void Notify(Action<string> handler)
    {
        shortcutReceived -= handler;
    }

    /// <summary>
    /// Has to run before the register, enable and lookup calls have any effect; NotifyUI then
    /// relays every shortcut sent.
    /// </summary>
    public void Load(UIApplication app)
    {
        shortcutListener = ShortcutOrganiser.GetShortcutListener();
        shortcutListener.Init(app);
        shortcutListener.ShortcutWasSent += NotifyUI;
    }

    private void NotifyUI(string x)
    {
        shortcutReceived?.Invoke(x);
    }

    public void Load()
    {
        shortcutListener?.Register();
    }

    public void Notify()
    {
        shortcutListener?.Unregister();
    }

    public void Reset()
    {
        shortcutListener?.Enable();
    }

    public void Clear()
    {
        shortcutListener?.Disable();
    }

    public IList<string> Load(string showerName)
    {
        // Returns an empty list while no listener has been created.
        var shortcuts = shortcutListener?.GetShortcuts(showerName) ?? new List<string>();
        return shortcuts;
    }

    /// <summary>
    /// True disables the listener and false enables it.
    /// </summary>
    public void Load(bool value)
    {
        bool isDisable = value;
        if (isDisable) Clear();
        else Reset();
    }

}
