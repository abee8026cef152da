/*
 * Keeps a WPF window, parented to Revit, maximized on the monitor that contains the selection
 * rectangle. Placement is recalculated when the window loads, when Revit's main window moves, and
 * when a tracked dialog window moves. Sbsns holds the handles of foreign windows already
 * subscribed, so each one is hooked only once and can be unhooked later, and callbackHandle
 * remembers the last foreground window that triggered a placement. Closing sets IsClosed and
 * removes every subscription.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitWPFConnector.Common.Extensions;
using RevitWPFConnector.Common.UITools;
using HelixToolkit.Wpf.SharpDX;
using System.Windows;
using System.Windows.Interop;
using Forms = System.Windows.Forms;
using RW = Autodesk.Revit;
using System.Diagnostics;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System;

namespace RevitWPFConnector.IntermediateModel.UI.Windows
{
    /// <summary>
    /// Логика взаимодействия для IntermediateWindowViewport3DX.xaml
    /// </summary>
    public partial class IntermediateWindowViewport3DX : Window
    {
        /// <summary>
        /// Set to true by the Closing handler; the view model reads it to decide whether a new
        /// window must be built.
        /// </summary>
        public bool IsClosed;

        /// <summary>
        /// Native handles of AWindowDialog windows whose LocationChanged event is subscribed;
        /// checked before adding and walked during Unsubscribe.
        /// </summary>
        List<IntPtr> Sbsns = new List<IntPtr>();
        IntPtr callbackHandle = IntPtr.Zero;
        /// <summary>
        /// Stays zero until the view model assigns it after Show.
        /// </summary>
        public IntPtr Handle = IntPtr.Zero;

        public IntermediateWindowViewport3DX(UIApplication uiapp)
        {
            InitializeComponent();

            NordeZa.InterfaceTools.WindowTools.WindowProvider?.SetRevitAsFather(this, uiapp);

            Loaded += LocationChangedEvent;
            Closing += Unsubscribe;

            if (WindowTools.MainRevitWindow is not null) WindowTools.MainRevitWindow.LocationChanged += LocationChangedEvent;
            SubscribeRevitChildWindowsOnLocationChanged();
        }

        public void LocationChangedEvent(object sender, EventArgs args)
        {
            SetWindowState();
        }

        public void SetWindowState()
        {
            var rect = SelectionOverlay.SelectionRectangle;
            if (rect is null) return;

            var windowCenter = rect.GetCenter();
            var screen = Forms.Screen.FromPoint(windowCenter);
            if (screen is null) return;

            var scaleValue = WindowTools.GetScale(screen);
            // The working-area origin is divided by the value from WindowTools.GetScale to convert
            // it into the window's coordinate units; for example, a left edge of 1920 with a scale
            // of 1.5 gives 1280.
            var newLeftValue = screen.WorkingArea.Left / scaleValue;
            var newTopValue = screen.WorkingArea.Top / scaleValue;

            // Returns when the window already sits at this origin, which avoids a needless
            // restore-and-maximize cycle.
            if (Left.Equals(newLeftValue) && Top.Equals(newTopValue)) return;

            // A maximized WPF window ignores Left/Top changes, so it is switched to Normal, moved,
            // and then maximized again on the target monitor.
            WindowState = WindowState.Normal; Left = newLeftValue;
            Top = newTopValue; WindowState = WindowState.Maximized;
        }

        private void Unsubscribe(object a, CancelEventArgs b)
        {
            IsClosed = true;
            Unsubscribe();
        }

        public void SubscribeRevitChildWindowsOnLocationChanged()
        {
            if (this?.Handle.Equals(IntPtr.Zero) == true && !IsClosed ) return;

            var currentProcess = Process.GetCurrentProcess();
            // Continues only inside a process named "Revit", and only when the current foreground
            // window belongs to this same process.
            if (currentProcess is null || !currentProcess.ProcessName.Equals("Revit")) return;

            IntPtr activatedWindowHandle = WindowTools.GetForegroundWindow();

            uint windowProcessId = 0;
            WindowTools.GetWindowThreadProcessId(activatedWindowHandle, out windowProcessId);

            if (!((int)windowProcessId).Equals(currentProcess.Id)) return;

            // Placement is re-run once for each change of foreground window, not on every call.
            if (!activatedWindowHandle.Equals(callbackHandle))
            {
                SetWindowState();
                callbackHandle = activatedWindowHandle;
            }

            if (Sbsns.Any((IntPtr sbsn) => sbsn.Equals(activatedWindowHandle)))
                return;

            // FromHwnd yields null for windows that are not WPF windows, so those windows are
            // never hooked.
            var hwndSource = HwndSource.FromHwnd(activatedWindowHandle);
            if (hwndSource is null) return;
            var window = hwndSource.RootVisual as Window;
            if (window is null) return;

            // Only windows whose type is named AWindowDialog are hooked; their handle is recorded
            // so Unsubscribe can detach them.
            if (window?.GetType()?.Name?.Equals("AWindowDialog") == true)
            {
                window.LocationChanged += LocationChangedEvent;
                Sbsns.Add(activatedWindowHandle);
            }
        }

        /// <summary>
        /// Each removal is wrapped on its own so that one failure does not stop the others. Stored
        /// handles are resolved again to windows; a handle that no longer resolves is skipped, and
        /// the list is then emptied.
        /// </summary>
        private void Unsubscribe()
        {
            try { Loaded -= LocationChangedEvent; } catch { }
            try { Closing -= Unsubscribe; } catch { }

            try
            {
                if (WindowTools.MainRevitWindow is not null) WindowTools.MainRevitWindow.LocationChanged -= LocationChangedEvent;
            }
            catch { }

            // The loop runs over a copy so the list itself can be cleared afterwards.
            foreach (var d in Sbsns.ToList())
            {
                try
                {
                    var window = HwndSource.FromHwnd(d)?.RootVisual as Window;
                    if (window is not null) window.LocationChanged -= LocationChangedEvent;
                }
                catch { }
            }

            Sbsns?.Clear();
        }
    }
}
