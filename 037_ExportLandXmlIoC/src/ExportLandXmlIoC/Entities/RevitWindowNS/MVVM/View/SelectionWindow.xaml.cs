/*
 * Window code-behind that, on close, updates the shared state and hands the final action to its
 * view model. It can also be closed on request through IClosableWindow.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ExportLandXmlIoC.Common;

namespace ExportLandXmlIoC.Entities.RevitWindowNS.MVVM.View;

[SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
[SuppressMessage("ReSharper", "RedundantNameQualifier")]
public partial class SelectionWindow : Window, IClosableWindow
{
    public SelectionWindow()
    {
        InitializeComponent();
    }

    private void OnWindowClosed(object sender, EventArgs e)
    {
        DependencyContainer.GetCurrentState().IsMainWindowActive = false;
        // Any close not already marked Export counts as Cancel, so closing from the title bar
        // cancels.
        if (DependencyContainer.GetCurrentState().CurrentAction != Common.Action.Export)
            DependencyContainer.GetCurrentState().CurrentAction = Common.Action.Cancel;

        (DataContext as ExportViewModel)?.ActivateOnSingleReferenceSelection(DependencyContainer.GetCurrentState().CurrentAction);
    }

    void IClosableWindow.CloseWindow() => Close();
}
