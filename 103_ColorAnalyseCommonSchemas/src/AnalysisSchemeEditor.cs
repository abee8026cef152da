/*
 * Opens a non-modal WPF editor for color analysis schemes on top of Revit and then exposes its
 * view model so callers can read the outcome or act on it. The editor is seeded with copies of the
 * ranges from the range service. Launch(UIApplication, ...) must run first: every other public
 * member except GetRanges reads _editAnalysSchemeViewModel without a null check, and
 * CloseEditAnalysSchemeWindow clears it again. When the window closes, the filter registry's phase
 * decides whether to register the EditAnalysis phase and send Esc through the key presser.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.Entities.PressKeyNS;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.EditAnalysSchemeWindowNS.MVVM.View;
using ColorAnalyseCommonSchemas.Misc;
using static NordeZa.InterfaceTools.WindowTools;

internal sealed class AnalysisSchemeEditor : IAnalysisLauncher
{
    private readonly IRangeService _ranges;
    private readonly IPressKey _pressKey;
    private readonly IFilterRegistry _prevData;

    /// <summary>
    /// Replaced on every Launch(UIApplication, ...) call and set to null by
    /// CloseEditAnalysSchemeWindow; GetRanges is the only reader that tolerates null.
    /// </summary>
    private ColorSchemeEditorViewModel _editAnalysSchemeViewModel;


    public AnalysisSchemeEditor(IRangeService ranges,IPressKey pressKey, IFilterRegistry prevData)
    {
        _ranges = ranges;
        _pressKey = pressKey;
        _prevData = prevData;
    }

    public void Launch(UIApplication uiApp,AnalysType type,bool isCustomAnalysis)
    {

        EditAnalysSchemeWindowView editAnalysSchemeWindowView = new EditAnalysSchemeWindowView();
        // The view model gets a new list built from each range's Clone(), not the list returned by
        // GetRanges itself.
        _editAnalysSchemeViewModel = new ColorSchemeEditorViewModel(uiApp,type,isCustomAnalysis,_ranges.GetRanges().
            Select(e => e.Clone()).ToList());
        // Reset before showing, so a later IsClosedByOk() reads false unless the editor sets it.
        _editAnalysSchemeViewModel.IsClosedByOk = false;
        editAnalysSchemeWindowView.DataContext = _editAnalysSchemeViewModel;

        SetPointToWindow(uiApp, editAnalysSchemeWindowView);
        SetParentWindowIfNeeds(editAnalysSchemeWindowView, Process.GetCurrentProcess().MainWindowHandle);
        editAnalysSchemeWindowView.Closing += EditAnalysSchemeWindowView_Closing;
        // Show returns at once, so Launch ends while the window is still open; results are read
        // later through the getters.
        editAnalysSchemeWindowView.Show();
    }

    /// <summary>
    /// Runs from the window's Closing event. In the UpdateRangesAndEdit phase nothing is registered
    /// or pressed; in any other phase it registers EditAnalysis and then sends Esc.
    /// </summary>
    private void EditAnalysSchemeWindowView_Closing()
    {
        if (_prevData.GetPhase().Equals(AnalysisPhase.UpdateRangesAndEdit))
            return;
        _prevData.Register(AnalysisPhase.EditAnalysis);
        _pressKey.Esc();
    }

    public void Launch(string name)
    {
        // Selects the scheme with this name in the editor opened by the other Launch overload.
        _editAnalysSchemeViewModel.SelectSchemeByName(name);
    }

    public void CloseEditAnalysSchemeWindow()
    {
        _editAnalysSchemeViewModel = null;
    }

    public string GetSelectedSchemeName()
    {
        return _editAnalysSchemeViewModel.SelectedSchema.Name;
    }

    public bool IsClosedByOk()
    {
        return _editAnalysSchemeViewModel.IsClosedByOk;
    }

    public IList<EnvRangeSchema> GetRanges()
    {
        // Before any launch, or after CloseEditAnalysSchemeWindow, this yields an empty list
        // instead of throwing.
        return _editAnalysSchemeViewModel?.GetAllSchemas() ?? new List<EnvRangeSchema>();
    }

    public string GetSelectedName()
    {
        // Returns the selected scheme's Guid, not its Name.
        return _editAnalysSchemeViewModel.SelectedSchema.Guid;
    }

    public void SetSelectedName(string guid)
    {
        // Removes the scheme with this guid from the editor's schemes.
        _editAnalysSchemeViewModel.RemoveSchemeByGuid(guid);
    } 



    private void SetPointToWindow(UIApplication uiApp, Window window)
    {
        System.Drawing.Point point = WindowProvider.GetLocationPoint(uiApp);
        // Manual is required for WPF to honor the Top and Left values set below.
        window.WindowStartupLocation = WindowStartupLocation.Manual;
        window.Top = point.Y;
        window.Left = point.X;
    }

    private void SetParentWindowIfNeeds(Window window, IntPtr handle)
    {
        WindowInteropHelper wih = new WindowInteropHelper(window);
        // Makes the process main window the owner, so WPF keeps the editor above it and minimizes
        // the editor with it.
        wih.Owner = handle;
    }

    /// <summary>
    /// Matches the CancelEventHandler signature of Window.Closing; the close is never cancelled
    /// here.
    /// </summary>
    private void EditAnalysSchemeWindowView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        EditAnalysSchemeWindowView_Closing();
    }
}
