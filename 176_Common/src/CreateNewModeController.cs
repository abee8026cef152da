/*
 * Builds the create-new-mode panel and its face-selection view model from the same document and
 * settings view model, then binds the view model to the panel as its data context.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DisperseElementsNew.MVVM.UserControls.Panels.CreateNewMode;

internal sealed class CreateNewModeController : PanelServiceBase
{
    private Document _doc;
    private UIDocument _uiDoc;
    private ProfileSettingsViewModel _mainVm;

    private CreateNewModePanel _createNewModePanel;
    private FaceSelectionStepViewModel _createNewModeViewModel;

    public CreateNewModeController(Document doc, ProfileSettingsViewModel mainVm)
    {
        _doc = doc;
        _uiDoc = new UIDocument(doc);
        _mainVm = mainVm;

        _createNewModePanel = new CreateNewModePanel();
        _createNewModeViewModel = new FaceSelectionStepViewModel(doc, mainVm);
        // Set after both objects exist, so the panel's bindings resolve against this view model.
        _createNewModePanel.DataContext = _createNewModeViewModel;
    }
}
