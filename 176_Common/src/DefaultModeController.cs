/*
 * Creates two panel and view-model pairs that share one settings view model: the default panel is
 * bound to a highlight view model, and the assembly-selection panel is bound to a view model that
 * also receives the document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DisperseElementsNew.MVVM.UserControls.Panels.DefaultMode;
using DisperseElementsNew.MVVM.UserControls.Panels.EditAssemblyMode;

internal class DefaultModeController : PanelServiceBase
{
    private Document _doc;
    private UIDocument _uiDoc;
    private ProfileSettingsViewModel _mainVm;

    private DefaultModePanel _defaultModePanel;
    private HighlightViewModel _infoBoxVm;
    private SelectAssemblyModePanel _selectAssemblyModePanel;
    private SelectAssemblyViewModel _selectAssemblyModePanelVm;

    /// <param name="doc">Открытый внутри Revit документ.</param>
    public DefaultModeController(Document doc, ProfileSettingsViewModel mainVm)
    {
        _doc = doc;
        _uiDoc = new UIDocument(doc);
        _mainVm = mainVm;

        _defaultModePanel = new DefaultModePanel();
        // The highlight view model gets only the settings view model, not the document.
        _infoBoxVm = new HighlightViewModel(mainVm);
        _defaultModePanel.DataContext = _infoBoxVm;

        _selectAssemblyModePanel = new SelectAssemblyModePanel();
        _selectAssemblyModePanelVm = new SelectAssemblyViewModel(doc, mainVm);
        _selectAssemblyModePanel.DataContext = _selectAssemblyModePanelVm;
    }
}
