/*
 * Revit external event handler that drives the scatter window. The constructor builds the window,
 * the view model and three mode steps in priority order. Each Execute shows the window once,
 * re-initializes the previous step, then picks the first step whose CanExecute is true and starts
 * it. Static fields let other classes reach the window, view model and state flags.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DisperseElementsNew.Common;
using DisperseElementsNew.MVVM.View;

internal sealed class ScatterEventHandler : IExternalEventHandler
{
    public static ExternalEvent ScatterEvent;

    public static bool IsBusy;
    public static bool IsDirty;
    public static bool IsPending;
    public static Reference PickedReference;
    public static bool IsEnabled;
    public IViewAttachable CurrentStep;
    public static bool IsWindowShown;

    public static ScatterViewModel ViewModel;
    public static MainWindow MainWindow;
    public static UIAreaScatterModes CurrentMode;

    internal List<IViewAttachable> steps = new List<IViewAttachable>();

    public ScatterEventHandler(Document doc)
    {
        IsWindowShown = false;
        MainWindow = new MainWindow(new UIDocument(doc).Application);
        ViewModel = new ScatterViewModel(doc, null);
        MainWindow.DataContext = ViewModel;

        // Order matters: FirstOrDefault in Execute starts the earliest step that can run.
        steps.Add(new ScatterModeHandler(doc, ViewModel));
        steps.Add(new CreateNewModeController(doc, ViewModel));
        steps.Add(new AreaEditModeController(doc, ViewModel));

        CurrentMode = UIAreaScatterModes.DefaultMode;
        IsDirty = false;

        IsBusy = false;
        IsPending = false;
    }

    string IExternalEventHandler.GetName()
    {
        return ProjectGuid.ExEventImpl;
    }

    void IExternalEventHandler.Execute(UIApplication app)
    {
        if (!IsWindowShown)
        {
            MainWindow?.Show();
            MainWindow?.Disable();
            IsWindowShown = true;
        }

        // Errors from Initialize are swallowed so the window is still re-enabled below.
        try { CurrentStep?.Initialize(); }
        catch { }

        CurrentStep = steps.FirstOrDefault(x => x.CanExecute());

        MainWindow?.Enable();
        try { CurrentStep?.Start(); }
        catch { }
    }
}
