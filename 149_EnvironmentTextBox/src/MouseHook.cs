/*
 * Installs a global Windows hook and turns its mouse-move messages into asynchronous calls to
 * registered handlers. HookCallback starts at most one round of handlers at a time, with
 * pendingMove as the gate. After a round, the EnvTextBox instances among the handler targets are
 * checked, and the hook is removed through MouseHookHelper when none of the qualifying ones is
 * focused, or when the focused one had its focus lock set. Handlers live in one combined delegate
 * field updated by compare-and-swap.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Autodesk.Windows;
using System.Threading.Tasks;

internal sealed class MouseHook
{
    private const int WM_MOUSEMOVE = 0x0200;

    internal bool IsHookInstalled = false;
    private IntPtr hookHandle = IntPtr.Zero;
    /// <summary>
    /// Holding the callback delegate in a field keeps it reachable while native code holds a
    /// pointer to it.
    /// </summary>
    private static HookProc hookProc;
    private IntPtr applicationWindow = IntPtr.Zero;

    #region Event
    /// <summary>
    /// Non-null while a round of handlers runs. HookCallback starts no new round until the finally
    /// block clears it.
    /// </summary>
    TaskCompletionSource<bool> pendingMove = null;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Func<object, MouseEventArgs, Task> mouseMoveHandlers;

    /// <summary>Adds a handler for the global mouse move tracking.</summary>
    public void AddMouseMoveHandler(Func<object, MouseEventArgs, Task> F)
    {
        // Compare-and-swap loop: the combined delegate is stored only if the field still holds the
        // value it was built from. Otherwise the loop retries with the newer value, so concurrent
        // adds are not lost.
        Func<object, MouseEventArgs, Task> func = mouseMoveHandlers;
        Func<object, MouseEventArgs, Task> func2;
        do
        {
            func2 = func;
            Func<object, MouseEventArgs, Task> value = (Func<object, MouseEventArgs, Task>)Delegate.Combine(func2, F);
            func = System.Threading.Interlocked.CompareExchange(ref mouseMoveHandlers, value, func2);
        }
        while ((object)func != func2);
    }

    /// <summary>Removes a handler from the global mouse move tracking.</summary>
    public void RemoveMouseMoveHandler(Func<object, MouseEventArgs, Task> F)
    {
        Func<object, MouseEventArgs, Task> func = mouseMoveHandlers;
        Func<object, MouseEventArgs, Task> func2;
        do
        {
            func2 = func;
            // If F is not in the list, the list comes back unchanged. Removing the last handler
            // leaves the field null.
            Func<object, MouseEventArgs, Task> value = (Func<object, MouseEventArgs, Task>)Delegate.Remove(func2, F);
            func = System.Threading.Interlocked.CompareExchange(ref mouseMoveHandlers, value, func2);
        }
        while ((object)func != func2);
    }
    #endregion

    [DllImport("user32.dll", EntryPoint = "SetWindowsHookEx", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

    public void InstallHook()
    {
        applicationWindow = ComponentManager.ApplicationWindow;

        hookProc = new HookProc(HookCallback);
        // Thread id 0 asks for a hook that is not bound to one thread.
        hookHandle = SetWindowsHookEx(14, hookProc, MouseHookNativeMethods.ModuleHandle(StringTable.ay(1643402174)), 0);

        IsHookInstalled = true;
    }

    private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
    {
        // A negative code must be handed on without processing.
        if (nCode < 0)
        {
            return MouseHookNativeMethods.CallNextHook(hookHandle, nCode, wParam, lParam);
        }

        if ((nCode >= 0) && (wParam == (IntPtr)WM_MOUSEMOVE))
        {
            if(pendingMove == null)
            {
                pendingMove = new TaskCompletionSource<bool>();
                MouseEventArgs mouseEventArgs = new MouseEventArgs(Mouse.PrimaryDevice, 0){RoutedEvent = System.Windows.UIElement.MouseMoveEvent};
                RaiseMouseMoveAsync(mouseEventArgs);
            }
        }

        return MouseHookNativeMethods.CallNextHook(hookHandle, nCode, wParam, lParam);
    }

    private async Task RaiseMouseMoveAsync(MouseEventArgs args) 
    {
        try
        {
        if (mouseMoveHandlers != null)
        {
            // Every handler is invoked before any is awaited, so all their tasks run concurrently.
            Delegate[] array = mouseMoveHandlers.GetInvocationList();
            List<Task> list = new List<Task>();
            foreach (Delegate @delegate in array)
            {
                list.Add(((Func<Object, MouseEventArgs, Task>)@delegate)(this, args));
            }

            // If any handler faults, the exception goes to the catch block and the text box check
            // below is skipped.
            await Task.WhenAll(list);

            bool focusedFound = false;

            // Example: one qualifying box is focused and locked, and another is unfocused. The
            // focused box is unlocked and the hook removed. The unfocused box also has its lock
            // cleared.
            foreach (Delegate delegate2 in array)
            {
                object target = delegate2.Target;
                EnvironmentTextBox.EnvTextBox textBox = target as EnvironmentTextBox.EnvTextBox;
                if (textBox != null && textBox.RevitDocument != null && textBox.NeedToParseUnits)
                {
                    if (textBox.IsFocused)
                    {
                        focusedFound = true;
                        if (textBox.GetFocusLocked())
                        {
                            textBox.SetFocusLocked(false);
                            MouseHookHelper.EnsureHookRemoved();
                        }
                    }
                    else
                    {
                        textBox.SetFocusLocked(false);
                    }
                }
            }

            if (!focusedFound)
                MouseHookHelper.EnsureHookRemoved();
        }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex);
        }
        finally
        {
        // Runs on success and on failure, so a faulted round cannot keep the gate shut for all
        // later moves.
        pendingMove?.SetResult(true);
        pendingMove = null;
        }
    }

    public void UninstallHook()
    {
        MouseHookNativeMethods.Unhook(hookHandle);
        IsHookInstalled = false;
    }
    private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);
    private struct MouseHookStruct { public ScreenPoint Position; public uint MouseData; public uint Flags; public uint Time; public IntPtr ExtraInfo; }
    private struct ScreenPoint { public int X; public int Y; }
}
