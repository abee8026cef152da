/*
 * Implements IAppSettingsService with a shortcut listener and a callback that takes a string.
 */
using System;
using ShortcutManager.Entities.ShortcutListenerNS;

internal sealed class ShortcutBinding: IAppSettingsService
{
	private IShortcutListener _shortcutListener;

	private Action<string> _onShortcut;
}
