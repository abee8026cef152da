/*
 * Lets the user pick one of the document's analysis records that match the source's name and unit,
 * or fall back to loading one. A modal window is centred, owned by the current process's main
 * window handle and shown. The view model then applies its analysis and its dialog state picks the
 * result: the selected record on Ok, default on Create, and a record loaded from the source on
 * Nothing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.ChooseAlreadyCreatedSchemeToEditWindowNS.MVVM.View;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;

internal sealed class SchemeChooser : IRecordProvider
{
    private readonly IAnalysisRecordsJournal _analysisRecordsJournal;
    private readonly IRecordLoader _recordLoader;
    private UIApplication? _uiApplication;

    public SchemeChooser(IAnalysisRecordsJournal analysisRecordsJournal, IRecordLoader recordLoader)
    {
        _analysisRecordsJournal = analysisRecordsJournal;
        _recordLoader = recordLoader;
    }

    public AnalysisRecord AddNewSchemaMethod(UIApplication uiApplication, AnalysisSource jsonData)
    {
        SetRequeriredNoIfYesData(uiApplication);
        var allDocumentSchemeIds = _analysisRecordsJournal.FindRecords(jsonData.GetName(), jsonData.GetUnit());
        
        var chooseAlreadyCreatedSchemeToEditWindowView = new ChooseAlreadyCreatedSchemeToEditWindowView();
        var mainWindowVieModel = new AnalysisViewModel(uiApplication, allDocumentSchemeIds);
        chooseAlreadyCreatedSchemeToEditWindowView.DataContext = mainWindowVieModel;
        SetOwnerOfAddNewSchemaWindowToRevit(uiApplication, chooseAlreadyCreatedSchemeToEditWindowView);
        // Setting the owner handle before ShowDialog keeps the window above its owner.
        SetRevitWindowToOwnerOfAddNewSchemaWindow(chooseAlreadyCreatedSchemeToEditWindowView, Process.GetCurrentProcess().MainWindowHandle);

        chooseAlreadyCreatedSchemeToEditWindowView.ShowDialog();
        // ApplyAnalysis runs after the dialog closes, whatever the outcome, and before the state
        // is read.
        mainWindowVieModel.ApplyAnalysis();

        switch (mainWindowVieModel.GetDialogState())
        {
            case DialogState.Ok: 
                return mainWindowVieModel.GetSelectedRecord();
            case DialogState.Create: 
                // Create returns default, so callers get no record for that choice.
                return default!;
            case DialogState.Nothing: return SetNoIfYesData(jsonData);
            // Any other dialog state throws.
            default: throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// The interface call routes straight to AddNewSchemaMethod.
    /// </summary>
    AnalysisRecord IRecordProvider.GetRecord(UIApplication uiApp, AnalysisSource source) => AddNewSchemaMethod(uiApp, source);

    private AnalysisRecord SetNoIfYesData(AnalysisSource jsonData)
    {
        return _recordLoader.LoadRecord(jsonData);
    }

    private void SetRequeriredNoIfYesData(UIApplication uiApplication)
    {
        _uiApplication = uiApplication;
    }

    private void SetOwnerOfAddNewSchemaWindowToRevit(UIApplication uiApplication, Window window)
    {
        // Only the startup location is set here; ownership is assigned separately through the
        // interop helper.
        window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
    }

    private void SetRevitWindowToOwnerOfAddNewSchemaWindow(Window window, nint windowRevitPointer)
    {
        // WindowInteropHelper lets a WPF window take a native window handle as its owner.
        var wih = new WindowInteropHelper(window);
        wih.Owner = windowRevitPointer;
    }
}
