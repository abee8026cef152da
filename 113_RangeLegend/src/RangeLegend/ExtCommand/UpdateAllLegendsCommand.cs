/*
 * Opens the range legend settings window for the active Revit document as a modeless window.
 * Execute stores the application, UI document and document in fields, loads the analysis records
 * journal from the document and initializes localization, then builds the external events, the
 * settings view model and its window. The events are created before the view model because its
 * modeless paths raise them. The view model is also stored in ViewModelManager for later use. Any
 * exception is shown with its stack trace, and the license session is cancelled.
 */
using System;
using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using RangeLegend.EventsItems.Events;
using System.Windows;
using System.Windows.Interop;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages;
using RangeLegend.Views.RangeLegendSettings.VM;
using RangeLegend.Views.RangeLegendSettings.View;
using static NordeZa.InterfaceTools.WindowTools;
using System.Drawing;
using ColorAnalyseCommonSchemas.Misc;

namespace RangeLegend.ExtCommand
{
    [Transaction(TransactionMode.Manual)]
    public class UpdateAllLegendsCommand : IExternalCommand
    {
        UIApplication _uiApp;
        UIDocument _uiDoc;
        Document _doc;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // This call sits before the try block, so a failure here does not reach the dialog or
            // the Cancel call below.
            LicenseManager.EnvLicenseManagerProvider.GetInstance().Menu(commandData.Application, Assembly.GetExecutingAssembly().Location);
            try
            {
                _uiApp = commandData.Application;
                _uiDoc = _uiApp.ActiveUIDocument;
                _doc = _uiDoc.Document;

                InitSchemaRecordJournalFromDocument();
                LocalizationManager.Initialize();
                ShowMainView();
                // Succeeded is returned as soon as the window is shown, and the window stays open
                // after the command ends.
                return Result.Succeeded;
            }
            catch (System.Exception exception)
            {
                TaskDialog.Show("Ошибка", exception.Message + "\n" + exception.StackTrace);
                LicenseManager.EnvLicenseManagerProvider.GetInstance().Cancel(commandData.Application, Assembly.GetExecutingAssembly().Location);
                return Result.Failed;
            }
        }

        private void InitSchemaRecordJournalFromDocument()
        {
            IoCContainer.ResolveMain<ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS.IAnalysisRecordsJournal>().InitFromDocument(_doc);
        }

        private void ShowMainView()
        {
            // These three initializations must come before the view model is created, because its
            // non-modal paths fetch these events and handlers.
            SaveSettingsEvent.CreateInstance(_doc);
            TagLoaderEvents.InitializeTagLoader(_doc);
            LegendEventHolder.InitializeLegendEvent(_doc);
            LegendSettings legendSettings = RangeLegendSettingsStorage.GetRangeSettings(_doc);
            // False selects the view model's non-modal paths, which fits the Show call below
            // instead of ShowDialog.
            RangeLegendSettingsViewModel rangeLegendSettingsViewModel = new RangeLegendSettingsViewModel(_uiApp, legendSettings, false);
            ViewModelManager.SetInstance(rangeLegendSettingsViewModel);
            RangeLegendSettingsView rangeLegendSettingsView = new RangeLegendSettingsView { DataContext = rangeLegendSettingsViewModel };
            // Making the Revit main window the owner keeps this window above Revit.
            new WindowInteropHelper(rangeLegendSettingsView).Owner = _uiApp.MainWindowHandle;
            SetWindowLocation(rangeLegendSettingsView);
            rangeLegendSettingsView.Show();
        }

        private void SetWindowLocation(Window window)
        {
            // WindowProvider supplies the position, and Manual startup makes WPF use the Left and
            // Top values instead of its own placement.
            System.Drawing.Point location = WindowProvider.GetLocationPoint(_uiApp);
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = location.X;
            window.Top = location.Y;
        }
    }
}
