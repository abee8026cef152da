/*
 * Opens the analysis window as a modeless window owned by Revit's main window. It exposes the
 * selected range schema and the closing state through one view model. Each call to the first Apply
 * reads the record's analysis type, gets an elevation range from the calculation service and
 * schemas from the range service, then shows a fresh window bound to the view model. The view
 * model is created only on the first such Apply after construction or Reset, so its selection
 * carries over from one window to the next. Several accessors need that view model to exist.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.UI;
using static NordeZa.InterfaceTools.WindowTools;
using ColorAnalyseCommonSchemas.Misc;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.View;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;

internal sealed class AnalysisWindowController : ISettingsWriter
{
    private readonly IRangeService m_RangeService;
    private readonly ICalculationService m_CalculationService;
    private readonly IAnalysisRecordsJournal m_RecordsJournal;
    private AnalysisWindowViewModel m_ViewModel;

    public AnalysisWindowController(IRangeService rangeService, ICalculationService calculationService, IAnalysisRecordsJournal recordsJournal)
    {
        m_RangeService = rangeService;
        m_CalculationService = calculationService;
        m_RecordsJournal = recordsJournal;
    }

    public void Apply(UIApplication uiApplication, string recordKey, AnalysisSource source)
    {
        AnalysViewWindow window;
        var analysType = m_RecordsJournal.GetAnalysType(recordKey);
        var range = GetElevationRange(source, analysType);
        var rangeStart = range.Item1;
        var rangeEnd = range.Item2;
        var rangeSchemas = GetRangeSchemas(analysType);
        window = new AnalysViewWindow();
        // The range and schemas fetched above are used only when a new view model is created; an
        // existing one keeps its earlier values.
        if (m_ViewModel == null)
        {
            m_ViewModel = new AnalysisWindowViewModel(uiApplication, analysType, rangeSchemas, rangeStart, rangeEnd, m_RecordsJournal.GetRangeSchemaUniqueId(recordKey));
        }

        // Clears both flags so that a reused view model starts each shown window as open and
        // unfinished.
        m_ViewModel.SetIsFinished(false);
        m_ViewModel.SetIsClosing(false);
        window.Closed += OnWindowClosed;
        window.DataContext = m_ViewModel;
        // Making Revit's main window the owner keeps this non-modal window above Revit and
        // minimizes it with Revit.
        SetOwner(window, Process.GetCurrentProcess().MainWindowHandle);
        SetLocation(uiApplication, window);
        window.Show();
    }

    private (double, double) GetElevationRange(AnalysisSource source, AnalysType analysType)
    {
        return m_CalculationService.GetRange(source, analysType);
    }

    public void Reset()
    {
        m_ViewModel = null;
    }

    public string GetSelectedSchemaName()
    {
        return m_ViewModel?.SelectedRangeSchema?.Name ?? string.Empty;
    }

    public void Apply(string schemaName)
    {
        // Throws NullReferenceException if no view model exists yet, and so do the next Apply and
        // GetSelectedRangeSchema.
        m_ViewModel.SelectRangeSchemaByName(schemaName);
    }

    public void Apply(IList<EnvRangeSchema> rangeSchemas)
    {
        m_ViewModel.RangeSchemas = rangeSchemas;
    }

    public EnvRangeSchema GetSelectedRangeSchema()
    {
        return m_ViewModel.SelectedRangeSchema;
    }

    public bool IsClosing()
    {
        // With no view model this returns true, treating the window as already closed.
        return m_ViewModel?.GetIsClosing() ?? true;
    }

    public double GetBaseElevation()
    {
        // Returns 0 when there is no view model or no selected schema.
        return m_ViewModel?.SelectedRangeSchema?.GetBaseElevation() ?? 0d;
    }

    private IList<EnvRangeSchema> GetRangeSchemas(AnalysType analysType)
    {
        return m_RangeService.GetRanges(analysType);
    }

    private void SetLocation(UIApplication uiApplication, AnalysViewWindow window)
    {
        var point = WindowProvider.GetLocationPoint(uiApplication);
        window.WindowStartupLocation = WindowStartupLocation.Manual;
        window.Top = point.Y;
        window.Left = point.X;
    }

    private void SetOwner(AnalysViewWindow window, IntPtr ownerHandle)
    {
        new WindowInteropHelper(window).Owner = ownerHandle;
    }

    private void OnWindowClosed(object sender, EventArgs e)
    {
        m_ViewModel?.Close();
    }
}
