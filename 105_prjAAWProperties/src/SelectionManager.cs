using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

namespace prjAAWProperties; // the wall path tool's own selection manager: 156 and others hold classes of the same name

/// <summary>
/// Single shared instance that owns one external event; Initialize must run before GetInstance or
/// ShowSelection, which otherwise find it null.
/// </summary>
internal sealed class SelectionManager
{
    //Create a private object of ExternalEvent
    private readonly ExternalEvent _extendedExternalEvent;
    private prjAAWProperties.Events.IExtendedExtrenalEventHandler _extendedExternalEventHandler;
    private Autodesk.Revit.UI.UIApplication app;

    /// <summary>
    /// The event is created once, here; later Initialize calls only swap the application, document
    /// and post command on the same handler.
    /// </summary>
    private SelectionManager(Autodesk.Revit.UI.UIApplication uiApplication, prjAAWProperties.Events.PostCommand postCommand)
    {
        app = uiApplication;
        doc = uiApplication.ActiveUIDocument.Document;
        _extendedExternalEventHandler = new WallApproximationHandler();
        _extendedExternalEventHandler.SetPostCommand(postCommand);

        //Create an object of the IExtendedExtrenalEventHandler class, that implements the IExternalEventHandler interface
        _extendedExternalEvent = Autodesk.Revit.UI.ExternalEvent.Create(_extendedExternalEventHandler);
    }

    /// <summary>
    /// Static, so the one manager and its event live for the whole session.
    /// </summary>
    static SelectionManager eventManagerInstance;

    public static SelectionManager GetInstance()
    {
        return eventManagerInstance;
    }

    /// <summary>
    /// Static and refreshed on every Initialize, so it always holds the document active at the last
    /// setup.
    /// </summary>
    static Autodesk.Revit.DB.Document doc;

    /// <summary>
    /// Create the manager on first use, otherwise update it with the current application and command
    /// </summary>
    public static void Initialize(Autodesk.Revit.UI.UIApplication uiApplication, prjAAWProperties.Events.PostCommand postCommand)
    {
        // The first call builds the event; later calls must not, so the existing handler is
        // reused.
        if (eventManagerInstance == null)
        {
            eventManagerInstance = new SelectionManager(uiApplication, postCommand);
        }
        else
        {
            eventManagerInstance.EventManagerSetUp(uiApplication, postCommand);
        }
    }

    private void EventManagerSetUp(Autodesk.Revit.UI.UIApplication uiApplication, prjAAWProperties.Events.PostCommand postCommand)
    {
        app = uiApplication;
        doc = app.ActiveUIDocument.Document;
        _extendedExternalEventHandler.SetPostCommand(postCommand);
    }

    /// <summary>
    /// If the user click on button, call extended external event
    /// </summary>
    public static void ShowSelection()
    {
        // Throws a null reference if Initialize has never run.
        eventManagerInstance.HandleFilterButtonClickEvent();
    }

    private void HandleFilterButtonClickEvent()
    {
        // Raise only queues the handler; it runs once Revit is idle, so the window below opens
        // before the handler does its work.
        _extendedExternalEvent.Raise();

        //show selection view;

        prjAAWProperties.MVVM.VM.ViewModel viewModel = new prjAAWProperties.MVVM.VM.ViewModel(app.ActiveUIDocument.Document);
        prjAAWProperties.MVVM.View.SelectionView selectionView = new prjAAWProperties.MVVM.View.SelectionView();
        selectionView.DataContext = viewModel;
        prjAAWProperties.Others.WindowTools.SetStartupLocation(app, selectionView);

        // The view model is registered with the document so other code can reach the window's
        // data.
        prjAAWProperties.MVVM.VM.ViewModelManager.SetInstance(viewModel, app.ActiveUIDocument.Document);

        // Show is modeless, so this returns at once and Revit stays usable while the window is
        // open.
        selectionView.Show();

    }
}
