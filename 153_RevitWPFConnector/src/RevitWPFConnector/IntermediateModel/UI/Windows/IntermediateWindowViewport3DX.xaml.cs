/*
 * Keeps a maximized overlay window on the display that holds the Revit viewport area. It re-places
 * the window when it loads and whenever the main Revit window or a hooked Revit child window
 * moves. SetWindowState finds the display under the center of ViewportFitter.ScreenRect and
 * maximizes the window there. Child windows are hooked one at a time from the current foreground
 * window, and their handles are recorded so the Closing handler can detach every subscription.
 */
using Autodesk.Revit.DB;

using RevitWPFConnector.Common.Extensions;
using RevitWPFConnector.Common.UITools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

using UIApplication = Autodesk.Revit.UI.UIApplication;
using Window = System.Windows.Window;

namespace RevitWPFConnector.IntermediateModel.UI.Windows;

/// <summary>
/// Логика взаимодействия для IntermediateWindowViewport3DX.xaml
/// </summary>
public partial class IntermediateWindowViewport3DX : Window
{
    public IntermediateWindowViewport3DX(UIApplication uiapp)
    {
        InitializeComponent();

        NordeZa.InterfaceTools.WindowTools.WindowProvider?.SetRevitAsFather(this, uiapp);

        this.Loaded += LocationChangedEvent;

        Closing += WindowOnClosing;

        // main
        if (WindowTools.MainRevitWindow != null)
        {
            WindowTools.MainRevitWindow.LocationChanged += LocationChangedEvent;
        }

        // childs
        SubscribeRevitChildWindowsOnLocationChanged();
    }

    // match bounds
    public void LocationChangedEvent(object sender, EventArgs args)
    {
        SetWindowState();
    }

    public void SetWindowState()
    {
        var screenRect = ViewportFitter.ScreenRect;
        System.Drawing.Point? center = screenRect?.GetCenter();
        if (center is not System.Drawing.Point point)
            return;


        var display = System.Windows.Forms.Screen.FromPoint(point);
        if (display is null)
            return;
        
        double scale = WindowTools.GetScale(display);
        // Screen reports pixels, while WPF positions use device-independent units, so the
        // working-area corner is divided by the scale; a left edge at 1920 px with scale 1.5 gives
        // x = 1280.
        double x = display.WorkingArea.Left / scale;
        double y = display.WorkingArea.Top / scale;


        // Returning to Normal first lets the new Left and Top take effect, and maximizing
        // afterwards fills the display at that spot; nothing changes when the window is already
        // there.
        if (!Left.Equals(x) || !Top.Equals(y))
        {
            WindowState = WindowState.Normal;

            Left = x;
            Top = y;

            WindowState = WindowState.Maximized;
        }
    }

    private void WindowOnClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        IsClosed = true;
        Unsubscribe();
    }
    public void SubscribeRevitChildWindowsOnLocationChanged()
    {
        // When called from the constructor, Handle is still zero and IsClosed is false, so the
        // method returns there; the hooking below runs only on later calls, after Show has stored
        // Handle.
        if (Handle.Equals(IntPtr.Zero) &&
        !IsClosed)
        {
            return;
        }


        Process currentProcess = Process.GetCurrentProcess();
        if (currentProcess is null)
        {
            return;
        }

        if (!currentProcess.ProcessName.Equals(@"Revit"))
        {
            return;
        }

        IntPtr foregroundWindow = WindowTools.GetForegroundWindow();
        uint foregroundPid = 0;

        WindowTools.GetWindowThreadProcessId(foregroundWindow, out foregroundPid);

        // Only a foreground window that belongs to this Revit process is considered.
        if (!((int)foregroundPid).Equals(currentProcess.Id))
        {
            return;
        }

        // A new foreground window triggers a re-placement, and processHandle remembers it so
        // repeated calls for the same window do nothing here.
        if (!foregroundWindow.Equals(processHandle))
        {
            SetWindowState();
            processHandle = foregroundWindow;
        }

        bool isAlready = hookedHwnds.Any(h => h.Equals(foregroundWindow));
        if (isAlready)
        {
            return;
        }

        HwndSource hwndSource = HwndSource.FromHwnd(foregroundWindow);
        
        if (hwndSource == null)
        {
            return;
        }

        if (hwndSource.RootVisual is not Window window)
        {
            return;
        }

        // Only a window whose type Name equals this exact string gets a LocationChanged hook; its
        // handle is recorded so it is hooked once and can be unhooked later.
        if (window?.GetType()?.Name?.Equals(@"HwndWrapper[RevitDBExplorer;;]") ?? false)
        {
            window.LocationChanged += LocationChangedEvent;
            hookedHwnds.Add(foregroundWindow);
        }
    }

    private void Unsubscribe()
    {
        // окно
        try
        {
            Loaded -= LocationChangedEvent;
        }
        catch { }

        try
        {
            Closing -= WindowOnClosing;
        }
        catch { }

        try
        {
            // главное окно ревит
            if (WindowTools.MainRevitWindow != null)
            {
                WindowTools.MainRevitWindow.LocationChanged -= LocationChangedEvent;
            }
        }
        catch { }


        // дочерние окна ревит
        foreach (IntPtr hwnd in hookedHwnds.ToList())
        {
            try
            {
                // ищем хвнд по поинтеру
                HwndSource hwndSource = HwndSource.FromHwnd(hwnd);
                Window window = hwndSource?.RootVisual as Window;

                if (window != null)
                {
                    window.LocationChanged -= LocationChangedEvent;
                }

            }
            catch { }
        }

        hookedHwnds?.Clear();
    }




    private List<IntPtr> hookedHwnds = new List<IntPtr>();
    private IntPtr processHandle = IntPtr.Zero;
    public IntPtr Handle = IntPtr.Zero;
    public bool IsClosed = false;
}
