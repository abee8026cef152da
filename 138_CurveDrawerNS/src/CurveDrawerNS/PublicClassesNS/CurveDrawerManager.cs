/*
 * Sets up a curve drawer for a host application. The constructor fixes the options, and Init must
 * run before the selection provider or either panel is read, since all three stay null until then.
 * Init takes the selection provider from the service locator and hands it the application and
 * options. It then asks the plugin host for a view model for the active document and the chosen
 * plugin, and builds panels that show it.
 */
using CurveDrawerNS.Entities.SelectionProviderNS;
using CurveDrawerNS.Misc;
using System.Windows.Controls;
using static Autodesk.Revit.UI.TaskDialogResult;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.PreviewNS;
using CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data;
using Autodesk.Windows;
using CurveDrawerNS.Entities.VersionCheckerNS;

namespace CurveDrawerNS.PublicClassesNS;

public class CurveDrawerManager
{
    private UserControl _mainUserControl;
    public UserControl MainUserControl => _mainUserControl;
    private void SetMainUserControl(UserControl value) => _mainUserControl = value;

    private UserControl _additionalUserControl;
    public UserControl AdditionalUserControl => _additionalUserControl;
    private void SetAdditionalUserControl(UserControl value) => _additionalUserControl = value;

    private ICurveDrawerSelectionProvider _curveDrawerSelectionProvider;
    public ICurveDrawerSelectionProvider CurveDrawerSelectionProvider => _curveDrawerSelectionProvider;
    private void SetCurveDrawerSelectionProvider(ICurveDrawerSelectionProvider value) => _curveDrawerSelectionProvider = value;
    
    private CurveDrawerManagerOptions _options;
    public CurveDrawerManagerOptions Options => _options;
    private void SetOptions(CurveDrawerManagerOptions value) => _options = value;


    /// <summary>
    /// Without options the defaults apply, so Options is never null after construction.
    /// </summary>
    public CurveDrawerManager(CurveDrawerManagerOptions options = null) 
    {
        SetOptions(options ?? new CurveDrawerManagerOptions());
    }
    
    /// <summary>
    /// Prepares the drawer for the application: its selection provider from the drawer's container,
    /// set up with the options, and the panels of the options' plugin (the main panel, and for the
    /// full drawer the additional one), both showing the plugin's view model.
    /// </summary>
    public void Init(UIApplication uiApp)
    {
        SetCurveDrawerSelectionProvider(ServiceLocator.Get<ICurveDrawerSelectionProvider>());
        _curveDrawerSelectionProvider.InitDrawer(uiApp, Options);
        // With no active document, a null document is passed to the host.
        var viewModel = ServiceLocator.Get<IPluginHost>().Configure(uiApp.ActiveUIDocument?.Document, Options.Plugin);
        // The alignment tools and line scatter plugins get only a main panel, leaving
        // AdditionalUserControl null; any other plugin value, including the default Ultimate, gets
        // both panels.
        switch (Options.Plugin)
        {
            case Plugin.AlignmentTools:
                SetMainUserControl(new CurveDrawerNS.Entities.MainWindowNS.MVVM.View.Others.AlignmentToolsViews.Windows.MainViewForAlignmentTools());
                break;
            case Plugin.LineScatter:
                SetMainUserControl(new CurveDrawerNS.Entities.MainWindowNS.MVVM.View.Others.LineScatterViews.Windows.MainViewForLineScatter());
                break;
            default:
                SetMainUserControl(new CurveDrawerNS.Entities.MainWindowNS.MVVM.View.MainViewForUltimate());
                SetAdditionalUserControl(new CurveDrawerNS.Entities.MainWindowNS.MVVM.View.AdditionalViewForUltima { DataContext = viewModel });
                break;
        }
        // Set after the switch so that every branch's main panel gets the same view model.
        _mainUserControl.DataContext = viewModel;
    }

    /// <summary>
    /// Setting the option also raises the options' change callback with the value.
    /// </summary>
    private void SetToggleButton(object value) 
    {
        if (Options != null) {
            Options.ToggleButtonElement = value;
        }
    }
    
    private void SetIsUndoRedoEnabled(object value) 
    {
        if (Options != null)
        {
            Options.IsUndoRedoEnabled = value;
        }
    }
}
