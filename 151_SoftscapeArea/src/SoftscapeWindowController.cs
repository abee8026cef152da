/*
 * Manages the tool's modeless window, the view model bound to it and a mouse hook. The view model
 * is built once from the active document at construction and outlives the window, so a window
 * reopened after CloseView binds the same view model. Guards on window creation and hook
 * registration make repeated calls do nothing.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using Autodesk.Revit.UI;
using SoftscapeArea;
using SoftscapeArea.Handlers;
using SoftscapeArea.View.ViewModels;

internal partial class SoftscapeWindowController
{
    private SoftscapeView window;
    private readonly UIApplication uiApplication;
    private SoftscapeViewModel viewModel;
    /// <summary>
    /// Makes Register and Unregister each run only once per pair of calls.
    /// </summary>
    private bool isHookRegistered;
    private MouseHookService mouseHookService;

    public SoftscapeWindowController(UIApplication uiapp)
    {
        uiApplication = uiapp;
        viewModel = new SoftscapeViewModel(uiApplication.ActiveUIDocument.Document);
        mouseHookService = new MouseHookService();
    }

    public SoftscapeViewModel GetViewModel()
    {
        return viewModel;
    }

    public void ShowView()
    {
        if (window != null)
        {
            // A hidden window still counts as existing, so ShowView does not reveal it; RevealView
            // does.
            return;
        }
        window = new SoftscapeView();
        // PrepareWindow and SetOwner run before the window gets its data context and is shown.
        NativeMethods.PrepareWindow(window);
        NativeMethods.SetOwner(window, uiApplication);
        window.DataContext = viewModel;
        window.Show();
    }

    internal void RegisterMouseHook()
    {
        if (isHookRegistered)
        {
            return;
        }
        isHookRegistered = true;
        mouseHookService.Register(uiApplication, false);
    }

    internal void PostViewUpdate(EnvPlantingSettings update)
    {
        if (window == null)
        {
            return;
        }
        // Runs ApplyViewUpdate asynchronously on the window's UI thread; updates posted before the
        // window exists or after CloseView are dropped.
        window.Dispatcher.BeginInvoke(new Action(() => ApplyViewUpdate(update)));
    }

    internal void UnregisterMouseHook()
    {
        if (!isHookRegistered)
        {
            return;
        }
        isHookRegistered = false;
        mouseHookService.Unregister();
    }

    public void HideView()
    {
        window?.Hide();
    }

    public void RevealView()
    {
        window?.Show();
    }

    public void CloseView()
    {
        UnregisterMouseHook();
        window?.RequestClose();
        // Clearing the reference lets the next ShowView build a new window.
        window = null;
    }
}
