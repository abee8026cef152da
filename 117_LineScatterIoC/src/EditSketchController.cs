/*
 * Puts the scatter window into sketch mode. The constructor builds the sketch panel and gives it a
 * NotifyingWrapper over the main view model as its data context. Execute hands that panel to the
 * window's view model and then disables and collapses the main controls. CloseHost only clears
 * WindowEventHandler.IsBusy.
 */
using System.Collections.Generic;

using LineScatterIoC.Entities.RevitWindowNS.MVVM.UserControls.Panels.EditSketchMode;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class EditSketchController : CommandBase
{
    Autodesk.Revit.DB.Document _doc;
    Autodesk.Revit.UI.UIDocument _uiDoc;
    ScatterViewModel _defaultMainWindowVM;
    EditSketchModePanel _topLevelControl;
    NotifyingWrapper _viewModel;
    public EditSketchController(Autodesk.Revit.DB.Document document, ScatterViewModel defaultMainWindowVM)
    {
        _doc = document;
        _uiDoc = new Autodesk.Revit.UI.UIDocument(document);
        _defaultMainWindowVM = defaultMainWindowVM;
        _topLevelControl = new EditSketchModePanel();
        _viewModel = new NotifyingWrapper(defaultMainWindowVM);
        _topLevelControl.DataContext = _viewModel;
    }
    public override CommandResult Mode()
    {
        return CommandResult.SketchMode;
    }
    public override void ShowControl(System.Windows.Controls.UserControl topLevelControl)
    {
        // Nothing is shown when WindowEventHandler.ViewModel is null.
        WindowEventHandler.ViewModel?.SetSelectionPanel(topLevelControl);
    }
    /// <summary>
    /// Opens the sketch mode: its panel in the window, the main controls off.
    /// </summary>
    public override void Execute()
    {
        ClearALL();
    }
    public override void CloseHost()
    {
        WindowEventHandler.IsBusy = false;
    }

    private void ClearALL()
    {
        ShowControl(_topLevelControl);
        _defaultMainWindowVM.AreMainControlsEnabled = false;
        _defaultMainWindowVM.IsCancelEnabled = false;
        _defaultMainWindowVM.MainTextVisibility = System.Windows.Visibility.Collapsed;
        _defaultMainWindowVM.FamilyAndTypePanelVisibilty = System.Windows.Visibility.Collapsed;
    }
    /// <summary>
    /// Returns the project elevation of the active graphical view's level. It returns 0 when there
    /// is no valid view or the view has no valid level.
    /// </summary>
    private double GetCurrentLevel()
    {
        if ((_uiDoc?.ActiveGraphicalView?.IsValidObject).GetValueOrDefault())
        {
            // If LevelId does not resolve to a Level, this gives null and the method returns 0.
            Level level = _doc.GetElement(_uiDoc.ActiveGraphicalView.LevelId) as Level;
            if ((level?.IsValidObject).GetValueOrDefault())
            {
                return level.ProjectElevation;
            }
        }
        return 0;
    }
}
