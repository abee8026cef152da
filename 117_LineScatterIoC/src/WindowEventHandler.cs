/*
 * Handles a Revit external event that shows the tool's window once and passes control between a
 * fixed list of commands. The constructor builds the window, its view model and three controllers
 * in priority order, then resets the shared static flags. On each raise, Execute completes the
 * previous command, picks the first ready command, re-enables the window and starts that command.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LineScatterIoC.Entities.RevitWindowNS.MVVM.View;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class WindowEventHandler : IExternalEventHandler {
    public static ExternalEvent RevitEvent;   
    public static bool IsBusy;
    public static bool IsPending;
    public static bool IsCancelled;
    public static Reference SelectedReference;    
    public static bool HasSelection;
    public CommandBase CurrentCommand;
    public static bool IsWindowShown;
    public static ScatterViewModel ViewModel;
    public static MainWindow MainWindow;
    public static CommandResult State;
    
    internal List<CommandBase> commands = new List<CommandBase>();
    public WindowEventHandler(Document doc) {
        IsWindowShown = false;        
        MainWindow = new MainWindow(new UIDocument(doc).Application);
        ViewModel = new ScatterViewModel(doc, null);        
        MainWindow.DataContext = ViewModel;
        commands.Add(new AssemblyPickerController(doc, ViewModel));
        commands.Add(new EditModeController(doc, ViewModel));
        commands.Add(new EditSketchController(doc, ViewModel));        
        State = CommandResult.None;        
        IsPending = false;        
        IsBusy = false;        
        IsCancelled = false;
    }

    string IExternalEventHandler.GetName() {        
        return "Main Event Handler";
    }

    void IExternalEventHandler.Execute(UIApplication uiApp) {
        // The window is shown only on the first execution and stays disabled until the next
        // command has been chosen below.
        if (!IsWindowShown) {
            MainWindow?.Show();
            MainWindow?.Disable();
            IsWindowShown = true;
        }

        try { CurrentCommand?.OnTaskComplete(); } catch { }
        // List order decides which controller runs when several are ready. If none is ready,
        // CurrentCommand becomes null and nothing starts.
        CurrentCommand = commands.FirstOrDefault(x => x.IsReadyToStart());
        
        MainWindow?.Enable();
        
        try { CurrentCommand?.OnTaskStart(); } catch { }
    }   
}
