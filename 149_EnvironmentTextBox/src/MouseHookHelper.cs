/*
 * Holds one shared MouseHook, created in the static constructor. It installs or removes the hook
 * only when the IsHookInstalled flag calls for a change, so repeated calls do nothing.
 */
using Autodesk.Windows;

internal static class MouseHookHelper
{
    internal static MouseHook Hook = null;

    static MouseHookHelper()
    {
        Hook = new MouseHook();
    }
    // Метод для установки хука
    internal static void EnsureHookInstalled()
    {
        if (Hook.IsHookInstalled == true) return;
        Hook.InstallHook();
    }

    // Метод для удаления хука
    internal static void EnsureHookRemoved()
    {
        if (Hook.IsHookInstalled == false) return;
        Hook.UninstallHook();
    }
}
