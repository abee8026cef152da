/*
 * Helpers that move windows and focus between WPF dialogs and the Revit main window. The User32
 * imports give raw access to the foreground window; SetAsForeground and SetFocusToRevit use them,
 * and BlinkError finishes by queuing SetFocusToRevit. CancelSelection posts a message to the Revit
 * application window. SetStartupLocation repeats the parent-and-position steps a dialog needs
 * before it is shown.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Animation;

namespace AlignmentCreator.Others;
using static NordeZa.InterfaceTools.WindowTools;
public static partial class WindowTools
{
    [DllImport("User32.DLL")]
    public static extern IntPtr GetForegroundWindow();

    [DllImport("User32.DLL")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("User32.DLL")]
    public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

    public static void CancelSelection(bool notifyUIManager = false)
    {
        // The flag is set before the message is posted, so it is already in place whenever the
        // handler processes that message.
        if (notifyUIManager)
        {
            Common.UIController.UIControlHandler.EscSentProgrammatically = true;
        }
        ViewsProcessing.PressKey.PostMessage(Autodesk.Windows.ComponentManager.ApplicationWindow, 0x100u, 27u, 0u);
    }

    public static void SetStartupLocation(Autodesk.Revit.UI.UIApplication uiapp, Window startView)
    {
        // Any exception is swallowed, so the dialog still opens, possibly without a parent or a
        // custom position.
        try
        {
            WindowProvider.SetRevitAsFather(startView, uiapp);
            var startViewStart =
                WindowProvider.GetLocationPoint(uiapp); //Get start point of window location for Revit
            startView.WindowStartupLocation = WindowStartupLocation.Manual;
            startView.Top = startViewStart.Y;
            startView.Left = startViewStart.X;
        }
        catch
        {
        }
    }

    /// <summary>
    /// Brings the window to the foreground
    /// </summary>
    /// <param name="window"></param>
    public static void SetAsForeground(Window window)
    {
        try
        {
            // The interop handle stays zero until the window has been created, so this takes
            // effect only for a window that already exists on screen.
            var hWnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;
            SetForegroundWindow(hWnd);
        }
        catch
        {
        }
    }

    public static void SetFocusToRevit()
    {
        var hWnd = Autodesk.Windows.ComponentManager.ApplicationWindow;
        var focusOn = GetForegroundWindow();

        // Calls SetForegroundWindow only when Revit is not already in front.
        if (focusOn != hWnd)
            SetForegroundWindow(hWnd);
    }

    /// <summary>
    /// Makes app to blink control with red color
    /// </summary>
    /// <param name="control"></param>
    public static void BlinkError(DependencyObject control)
    {
        // Create a ColorAnimation.
        var colorAnimation = new ColorAnimationUsingKeyFrames
        {
            KeyFrames = new ColorKeyFrameCollection
            {
                new DiscreteColorKeyFrame(
                    (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("Red")
                    , KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5))),
                new DiscreteColorKeyFrame(
                    (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#EEEBDC00"),
                    KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1)))
            }
        };
        // The property path needs the control's Background to be a brush that has a Color, such as
        // a SolidColorBrush. The discrete keyframes jump to red at 0.5 s and to the second color
        // at 1 s, which then holds.
        var story = new Storyboard();
        story.Children.Add(colorAnimation);
        Storyboard.SetTarget(story, control);
        Storyboard.SetTargetProperty(story,
            new PropertyPath("Background.Color"));
        story.Begin();
        // Queued on the dispatcher, so the focus goes back to the host soon after this method returns, not
        // after the animation ends.
        control.Dispatcher.BeginInvoke(new Action(SetFocusToRevit));
    }
}
