/*
 * Keeps one shared instance that pairs a Revit external event with its handler and remembers the
 * UI application and the selection arguments for the current step. CreateInstance must run before
 * StartSelection. A later CreateInstance call keeps the same ExternalEvent and only swaps the post
 * command and arguments on the handler, which is how MatchSlopeCommand chains its second selection
 * step. StartSelection raises the event and then shows a modeless prompt window owned by the Revit
 * main window. The prompt's view model is registered in ViewModelManager so other code can push
 * the selected count to it or close it.
 */
using System.Windows;
using System.Windows.Interop;
using static NordeZa.InterfaceTools.WindowTools;
using Autodesk.Revit.UI;
using MatchSlope.Common;
using MatchSlope.MVVM.VM;
using MatchSlope.MVVM.View;

namespace MatchSlope.Events.SourceSelectionEvent;

public class SelectionEvent
{
    private ExternalEvent _event;
    private IExtendedExtrenalEventHandler _eventHandler;
    private UIApplication _uiApplication;
    private SelectionArgs _selectionArgs;

    /// <summary>
    /// Null until CreateInstance first runs, so StartSelection must not be called before it.
    /// </summary>
    private static SelectionEvent instance;

    private SelectionEvent(UIApplication uiApplication,
                             PostCommand postMethod,
                             SelectionArgs args)
    {
        _uiApplication = uiApplication;
        _selectionArgs = args;
        _eventHandler = new HighlightExternalHandler();
        _eventHandler.SetPostCommand(postMethod);
        _eventHandler.SetSelectionArgs(args);
        // ExternalEvent.Create is called only here, so every later selection step reuses this one
        // event and handler.
        _event = ExternalEvent.Create(_eventHandler);
    }

    public static SelectionEvent Instance => instance;

    /// <summary>
    /// Метод создания одиночного экземпляра класса, в случае если он уже был создан - 
    /// произойдёт обновление конструктора
    /// </summary>
    public static void CreateInstance(UIApplication uiapp,
                                      PostCommand postMethod,
                                      SelectionArgs args)
    {
        if (instance == null)
            instance = new SelectionEvent(uiapp, postMethod, args);
        else
            instance.UpdateInstance(uiapp, postMethod, args);
    }

    /// <summary>
    /// Leaves _event untouched; only the stored application, the arguments and the handler's state
    /// change.
    /// </summary>
    private void UpdateInstance(UIApplication uiApplication,
                                PostCommand postMethod,
                                SelectionArgs args)
    {
        _uiApplication = uiApplication;
        _selectionArgs = args;
        _eventHandler.SetPostCommand(postMethod);
        _eventHandler.SetSelectionArgs(args);
    }

    /// <summary>
    /// Статический метод запуска события выбора
    /// </summary>
    public static void StartSelection()
    {
        instance.RaiseSelection();
    }
    
    /// <summary>
    /// Вызов внешнего события и открытие окна выбора
    /// </summary>
    private void RaiseSelection()
    {
        // Raise only queues the handler for Revit to run when it is idle, so the window below is
        // shown right after queuing and not after the handler finishes.
        _event.Raise();
        ShowView().Show();
    }

    private Window ShowView()
    {
        var viewModel = new ViewModel(_selectionArgs.Message);
        var window = new SelectionView();
        var windowInteropHelper = new WindowInteropHelper(window);
        // Setting Owner through WindowInteropHelper ties the WPF window to Revit's main window
        // handle, so it stays above Revit.
        windowInteropHelper.Owner = _uiApplication.MainWindowHandle;
        SetSelectionPosition(window);
        
        // Lets CloseView on the view model, also reachable through ViewModelManager.CloseWindow,
        // close this window.
        viewModel.OnRequestClose += (s, e) => window.Close();

        // Replaces any earlier view model, so SetCount and CloseWindow always act on the newest
        // prompt.
        ViewModelManager.SetInstance(viewModel);
        viewModel.LabelText = _selectionArgs.Message;
        window.DataContext = viewModel;
        return window;
    }

    private void SetSelectionPosition(Window window)
    {
        // Define the location point in window
        var windowPosition = WindowProvider.GetLocationPoint(_uiApplication);
        // Manual placement is required, otherwise WPF ignores the Left and Top values set below.
        window.WindowStartupLocation = WindowStartupLocation.Manual;
        window.Left = windowPosition.X;
        window.Top = windowPosition.Y;
    }
}
