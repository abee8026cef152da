/*
 * Command router that keeps a replaceable shortcut listener and a string callback hidden from
 * debugger windows.
 */
using System;
using ShortcutManager.Entities.ShortcutListenerNS;

/// <inheritdoc/>
internal sealed class ShortcutHandler : CommandRouter
{
    private IShortcutListener shortcutListener;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Action<string> shortcutInvoked;
}
