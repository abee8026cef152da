/*
 * Code-behind for the selection window. It marks the shared state as active while the window is
 * open and lets a left-button drag move the window. On close, it records the Esc as a cancel,
 * sends an Esc keypress and detaches the view model.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Enumerations;
using PasteCurb.Common.PressKeyNS;
using PasteCurb.Common.WpfItems;

namespace PasteCurb.Entities.SelectionWindowNS.MainWindow.View;

public partial class SelectWindow : Window, ICloseable
{
    public SelectWindow()
    {
        InitializeComponent();
        CurrentState.IsWindowActive = true;
    }

    private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left)
        {
            DragMove();
        }
    }

    private void SelectWindow_Closed(object sender, EventArgs e)
    {
        CurrentState.IsWindowActive = false;
        // Set before the simulated Esc, so any code reading CurrentState when the Esc arrives sees
        // it as a cancel.
        CurrentState.EscSender = EscSender.Cancel;
        PressKey.Esc();
        DataContext = null;
    }
}
