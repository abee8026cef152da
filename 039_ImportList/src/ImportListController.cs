using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using ImportList;
using ImportList.Common;
using ImportList.Commands;
using ImportList.UI.Views.Windows;

/// <summary>
/// Main Controller class for topography creating & checking values.
/// </summary>
internal sealed class ImportListController
{
    /// <summary>
    /// Main current Revit Document.
    /// </summary>
    private Document _document;

    /// <summary>
    /// Current UI Document.
    /// </summary>
    private UIDocument _uiDocument;

    /// <summary>
    /// Main import list window.
    /// </summary>
    private ImportListWindow _importListWindow;

    /// <summary>
    /// The command loop is finished.
    /// </summary>
    public bool isCancelled = false;

    /// <summary>
    /// Coordinates of points of imported topography.
    /// </summary>
    private List<XYZ> _pointCoordinatesOfImportedTopography = new List<XYZ>();

    /// <summary>
    /// Starter class for importing import list.
    /// </summary>
    public ImportListStarter Starter;

    /// <summary>
    /// UI action for excute dynamic update.
    /// </summary>
    public UIAction uiAction = UIAction.Initial;

    /// <summary>
    /// The current instance of <see cref="ImportListController"/> class.
    /// </summary>
    public static ImportListController Instance;

    /// <summary>
    /// Connector class used for parsing values.
    /// </summary>
    public static clOldConnector OldConnector;

    #region CONSTRUCTORS

    /// <summary>
    /// Constructor of base class.
    /// </summary>
    /// <param name="document">Current Revit document.</param>
    /// <param name="importListLauncher">Starter class for importing import list.</param>
    /// <param name="importListWindow">Main import list window.</param>
    public ImportListController
        (Document document,
        ImportListStarter importListLauncher,
        ImportListWindow importListWindow)
    {
        _document = document;
        // Kept on the controller so the Wait loop can call Selection.PickObject on the same UI
        // document.
        _uiDocument = new UIDocument(document);
        Starter = importListLauncher;
        _importListWindow = importListWindow;
        // Static, so TopographyCreator parses cell values through this connector without holding a
        // controller reference.
        OldConnector = new clOldConnector(document);

        // The latest constructed controller replaces any earlier one; static callers always reach
        // the most recent command.
        Instance = this;
    }
    #endregion


    #region METHODS
    /// <summary>
    /// Execute import list command and import data from DataBase.
    /// </summary>
    public void Run()
    {
        // Case when Command is started from Topography tools.
        if (Starter?.IsStartedFromTopographyTools == true)
        {
            // UiAction is a Initial.
            if (uiAction.Equals(UIAction.Initial))
            {
                // Current Revit document valid.
                if (_document?.Application?.IsValidObject == true)
                {
                    // Subscribed before the dialog opens so warnings raised while it is showing
                    // are filtered. Finish removes this handler again.
                    _document.Application.FailuresProcessing += WarningFilter.OnFailuresProcessing;
                }

                try
                {
                    // Open window for importing Import list.
                    _ = _importListWindow?.ShowDialog();
                }
                catch { }
            }
            // In this path Finish runs once ShowDialog returns, whether the dialog closed normally
            // or threw.
            Finish();
        }
        // Case when command started normally without Topography tools.
        else
        {
            // The window is modeless in this path. The loop keeps the command alive and acts on
            // whatever uiAction the window sets.
            while (!isCancelled)
            {
                if (uiAction.Equals(UIAction.Initial))
                {
                    try
                    {
                        // Show returns at once. The Wait case below then blocks inside Revit until
                        // the window changes uiAction.
                        _importListWindow?.Show();
                    }
                    catch { }
                    // Set to Wait right after showing, so the window is shown and the handler
                    // subscribed only on the first pass.
                    uiAction = UIAction.Wait;
                    if (_document?.Application?.IsValidObject == true)
                    {
                        _document.Application.FailuresProcessing += WarningFilter.OnFailuresProcessing;
                    }
                }

                switch (uiAction)
                {
                    case UIAction.Wait:
                        try
                        {
                            if (_uiDocument != null)
                            {
                                // Resets the active view before picking, so PickObject runs in a
                                // usable view.
                                ViewSupport.ResetActiveView(_uiDocument);
                            }
                            // ObjectType.Nothing makes this a blocking wait that only returns
                            // through an exception. The empty catch swallows it and the loop reads
                            // uiAction again.
                            _uiDocument?.Selection?.PickObject(ObjectType.Nothing);
                        }
                        catch { }
                        break;
                    case UIAction.Cancel:
                        // Cancel is the only case that ends the loop through Finish.
                        isCancelled = true;
                        break;
                    case UIAction.CreateTopography:
                        {
                            // Class for creating topography from a data base.
                            var worker = new TopographyCreator
                                (_document,
                                _importListWindow.ViewDataModel,
                                Starter.IsStartedFromTopographyTools);

                            bool isCreated = worker.TryCreateTopography();
                            if (isCreated)
                            {
                                // Kept so Finish can hand the final project coordinates to
                                // Starter.CallAfterExecuting.
                                _pointCoordinatesOfImportedTopography = worker.points;
                            }
                            // On failure the loop goes back to waiting, so the user can correct
                            // the data and try again.
                            uiAction = isCreated ? UIAction.Cancel : UIAction.Wait;
                        }
                        break;
                    case UIAction.LocateObjects:
                        var currentDataWorker = new FamilyImporter(_document, _importListWindow.ViewDataModel);
                        // Same rule as topography: success ends the command, failure returns to
                        // waiting.
                        uiAction = currentDataWorker.Import() ? UIAction.Cancel : UIAction.Wait;
                        break;
                    case UIAction.CheckUnits:
                        {
                            // Display for Change project unit dialog window.
                            OpenUnitsDialogWindow();
                            // OpenUnitsDialogWindow sets isCancelled itself, so the checks after
                            // the switch see the loop as ended.
                            break;
                        }
                }
                if (!isCancelled)
                {
                    continue;
                }
                // When the units dialog was posted, the loop exits without Finish. The window is
                // only hidden and the failure handler stays subscribed.
                if (uiAction.Equals(UIAction.CheckUnits))
                {
                    break;
                }

                Finish();
            }
        }
    }

    /// <summary>
    /// Close Excute Command.
    /// </summary>
    public void Finish()
    {
        // Escape is sent only in the modeless path, where it ends the pending PickObject.
        if (Starter?.IsStartedFromTopographyTools != true)
        {
            WindowPlacement.PressEscape();
        }

        try
        {
            _importListWindow?.Close();
        }
        catch { }

        if (_document?.Application?.IsValidObject == true)
        {
            // Pairs with the subscription in Run, so the handler does not outlive the command.
            _document.Application.FailuresProcessing -= WarningFilter.OnFailuresProcessing;
        }
        if (Starter?.IsStartedFromTopographyTools != true)
        {
            // Not called in the Topography tools path, where the points are only kept on the
            // TopographyCreator.
            Starter?.CallAfterExecuting(_pointCoordinatesOfImportedTopography);
        }
    }

    /// <summary>
    /// Open Units dialog window for changing current Revit Document units.
    /// </summary>
    private void OpenUnitsDialogWindow()
    {
        RevitCommandId revitCommandId = RevitCommandId.LookupPostableCommandId(PostableCommand.ProjectUnits);
        if ((revitCommandId is null) && _uiDocument.Application.CanPostCommand(revitCommandId))
        {
            return;
        }
        try
        {
            // Hidden rather than closed, so the same window instance stays available.
            _importListWindow?.Hide();
        }
        catch { }

        // Ends the command loop, because Revit runs the posted command only after this command
        // returns.
        isCancelled = true;
        // Subscribed before posting so the handler is attached when the Project Units dialog
        // opens.
        _uiDocument.Application.DialogBoxShowing += HandlCurrentVariableDialogBoxShowing;
        _uiDocument?.Application?.PostCommand(revitCommandId);
    }

    /// <summary>
    /// Handl Dialog Box Showing.
    /// </summary>
    /// <param name="sender">SenderEvent.</param>
    /// <param name="e">DialogBoxShowingEventArgs.</param>
    private void HandlCurrentVariableDialogBoxShowing(object sender, DialogBoxShowingEventArgs e)
    {
        // Every other dialog passes through untouched, and the handler stays attached until the
        // units dialog appears.
        bool isUnitSettingWindow = e.DialogId.Equals("Revit_UI_Setting_Dialog");
        if (!isUnitSettingWindow)
        {
            return;
        }

        // Unsubscribed on the first match, so the external event is raised only once per posted
        // command.
        _uiDocument.Application.DialogBoxShowing -= HandlCurrentVariableDialogBoxShowing;
        // Raising the external event gives the add-in a valid API context again after the units
        // dialog.
        UIControlExternalEventHandler.Instance?.Raise();
    }
    #endregion
}
