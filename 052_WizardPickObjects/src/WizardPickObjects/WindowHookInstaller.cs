/*
 * Installs a Windows hook through SetWindowsHookEx that acts only while the host's pick state is
 * SelectObject. When the intercepted key goes down with a recognized application window in front,
 * the hook asks the host's highlighter to update the selection and swallows the message. All other
 * messages pass to the next hook. Recognized windows are cached in a set that starts with the main
 * application window. UninstallHook clears that set and removes the hook.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace WizardPickObjects
{
    sealed class WindowHookInstaller
    {
        private delegate nint HookProc(int nCode, nint wParam, nint lParam);

        [DllImport("user32.dll", EntryPoint = "SetWindowsHookEx", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern nint SetWindowsHookEx(int idHook, HookProc lpfn, nint hMod, uint dwThreadId);

        private nint hookHandle = IntPtr.Zero;

        /// <summary>
        /// Static so the delegate handed to native code stays referenced and is not collected while
        /// the hook is installed.
        /// </summary>
        private static HookProc hookProcedure;

        private HashSet<nint> knownWindows = new HashSet<nint>();

        /// <summary>
        /// Guards against re-entry: a key press arriving during UpdateSelection is swallowed
        /// without a second update.
        /// </summary>
        private bool isHandling = false;

        private ApplicationHost host;

        public WindowHookInstaller(ApplicationHost uiApp)
        {
            this.host = uiApp;
        }

        public void InstallHook()
        {
            if (!this.knownWindows.Contains(Autodesk.Windows.ComponentManager.ApplicationWindow))
            {
                this.knownWindows.Add(Autodesk.Windows.ComponentManager.ApplicationWindow);
            }

            var curMod = InputState.GetModuleHandle(Process.GetCurrentProcess().MainModule.ModuleName);

            hookProcedure = HookCallback;

            // Thread id 0 together with the current module handle requests a hook that is not tied
            // to one thread.
            this.hookHandle = SetWindowsHookEx(13, hookProcedure, curMod, 0);
        }

        /// <summary>
        /// A window not yet cached counts only if this process is named revit, the window belongs
        /// to this process, and its root visual is the add-in's efm window. Such a window is then
        /// added to the cache.
        /// </summary>
        private bool IsApplicationWindowActive()
        {
            nint activeH = InputState.GetForegroundWindow();

            if (this.knownWindows.Contains(activeH))
            {
                return true;
            }

            Process curProc = Process.GetCurrentProcess();
            if (curProc == null)
            {
                return false;
            }
            if (!curProc.ProcessName.Equals("revit", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            uint checkProc = 0;
            InputState.GetWindowThreadProcessId(activeH, out checkProc);
            if (!((int)checkProc).Equals(curProc.Id))
            {
                return false;
            }

            HwndSource winSrc = HwndSource.FromHwnd(activeH);
            if (winSrc == null)
            {
                return false;
            }

            if (winSrc?.RootVisual?.Equals(WizardPickObjects.DirectContext.Forms.Windows.efm) == true)
            {
                this.knownWindows.Add(activeH);
                return true;
            }

            return false;
        }

        private nint HookCallback(int nCode, nint wParam, nint lParam)
        {
            // Negative codes, a missing host and any pick state other than SelectObject all pass
            // the message on untouched.
            if (nCode < 0 || this.host?.GetPickState().Equals(MultiPickObject.ActivationMode.SelectObject) != true)
            {
                return InputState.CallNextHookEx(this.hookHandle, nCode, wParam, lParam);
            }

            // Reads the first 32-bit field of the structure that lParam points to, which is then
            // compared with the intercepted key.
            int wPar = Marshal.ReadInt32(lParam);
            bool isApplAct = wPar.Equals(InputState.InterceptedKey) && wParam.Equals((nint)InputState.KeyDownMessage) && this.IsApplicationWindowActive();
            if (isApplAct)
            {
                if (this.isHandling)
                {
                    // Returning 1 consumes the message, so the key goes no further down the hook
                    // chain.
                    return 1;
                }
                this.isHandling = true;
                try
                {
                    this.host?.GetHighlighter()?.UpdateSelection();
                }
                finally
                {
                    this.isHandling = false;
                }
                return 1;
            }

            return InputState.CallNextHookEx(this.hookHandle, nCode, wParam, lParam);
        }

        public void UninstallHook()
        {
            this.knownWindows?.Clear();
            InputState.UnhookWindowsHookEx(this.hookHandle);
        }
    }
}
