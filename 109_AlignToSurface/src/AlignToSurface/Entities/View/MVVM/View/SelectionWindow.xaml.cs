/*
 * Code-behind for the selection window. It marks the window active while open. On close it sets
 * the shared state to Close unless it is already Ok, then calls PressKey.Esc.
 */
using System;
using System.Windows;
using AlignToSurface.Entities.Common;
using AlignToSurface.IoC;
using AlignToSurface.Tools;
using MultiLanguageForXAML;

namespace AlignToSurface.Entities.View.MVVM.View;

public partial class SelectionWindow : ICloseable
{
    private readonly ICurrentState mCurrentState;
    public SelectionWindow(ICurrentState currentState)
    {
        Icon = IoCContainer.MainResolve<IMultiLangTranslator>().GetIcon();
        var x =EnvironmentTextBox.EnvTextBox.UnitTypeProperty;
        mCurrentState = currentState;
        ViewStatus.IsWindowActive = true;
        InitializeComponent();
    }

    private void Window_Closed(object sender, EventArgs e)
    {
        ViewStatus.IsWindowActive = false;
        if (!mCurrentState.Status.Equals(Status.Ok))
            mCurrentState.Status = Status.Close;
        PressKey.Esc();
    }
}
